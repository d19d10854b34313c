/*
 * Holds a named theme profile. Its name is checked against validation attributes on every
 * assignment and maps to an XML file name. Every property is marked IgnoreDataMember, so
 * data-contract serialization writes none of them, and LoadFromFile only sets IsLoaded.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Windows;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;
using System.Linq;

namespace TourneyManager.Common.Tourney
{
    public class ThemeProfile : DataChangedNotify
    {
        private string profileName;
        [IgnoreDataMember]
        public string ProfileName
        {
            get { return profileName; }
            set 
            {
                ValidationContext vc = new ValidationContext(this, null, null);
                vc.MemberName = "ProfileName";
                // Throws before the field changes if the value breaks any validation attribute on
                // ProfileName, so a rejected name is not stored.
                Validator.ValidateProperty(value, vc); 

                profileName = value;
            }
        }

        public ThemeProfile()
        {
        }

        [IgnoreDataMember]
        public string FileName
        {
            // A null name yields ".xml".
            get { return profileName + ".xml"; }
        }

        [IgnoreDataMember]
        public bool IsShipped { get; set; }

        //Only assigned after reading from file, but located in this class
        //to make it easy to update after file save
        [IgnoreDataMember]
        public string FileURI { get; set; }

        [IgnoreDataMember]
        public bool IsLoaded { get; set; }

        public void LoadFromFile(Tournament tournament)
        {
            IsLoaded = true;
        }
    }
}
