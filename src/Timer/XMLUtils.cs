/*
 * Reads and writes blind sets. Shipped ones are parsed from an XML resource with XDocument. User
 * ones are stored in the "Blindsets" folder of isolated storage as DataContractSerializer XML
 * named after the profile. Loaded and saved profiles are inserted just before the last entry of
 * the profile list, so that entry stays last. A stored file that fails to deserialize is deleted
 * when read. Saving also asks before overwriting, can swap in the tournament's active set, and
 * updates the profile list.
 */
using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.Serialization;
using TourneyManager.Common;

namespace TourneyManager.Timer
{
    public class XMLUtils
    {
        /// <summary>
        /// Every stored set lives directly under this folder as "&lt;name&gt;.xml".
        /// </summary>
        private const string storageFolderBlindsets = "Blindsets";
        
        public void LoadBlindsetsFromStorage(BlindsetProfiles blindsetProfiles)
        {
            if (IsolatedStorageFile.IsEnabled)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.DirectoryExists(storageFolderBlindsets))
                    {
                        // Get the file names.
                        string[] fileNames = store.GetFileNames(Path.Combine(storageFolderBlindsets, "*.xml"));

                        foreach (string fileName in fileNames)
                        {
                            // The profile is named after the file, so "Turbo.xml" lists as
                            // "Turbo".
                            string profileName = Path.GetFileNameWithoutExtension(fileName);
                            Blindset s = GetBlindsetFromStorage(profileName, fileName);
                            if (s != null)
                            {
                                // Inserting at Count - 1 needs at least one entry already in the
                                // list. Unreadable files give null and are skipped.
                                blindsetProfiles.Profiles.Insert(blindsetProfiles.Profiles.Count - 1, s);
                            }
                        }
                    }
                }
            }
        }

        public static void GetBlindsetFromXML(Common.Tourney.Tournament tournament, Blindset blindset, string resourceURI)
        {
            // The root must be Blindset with a MinutesPerBlind child. Each Blind needs SmallBlind,
            // BigBlind, Ante, Duration and IsBreak elements, or reading it throws.
            XDocument xdoc = XDocument.Load(resourceURI);
            blindset.MinutesPerBlind = Convert.ToInt32(xdoc.Element("Blindset").Element("MinutesPerBlind").Value);
            // The query is deferred, so the blinds are built only when the collection below
            // enumerates it.
            var blinds =
                from r in xdoc.Descendants("Blind")
                select new Blind()
                {
                    SmallBlind = Convert.ToDecimal(r.Element("SmallBlind").Value),
                    BigBlind = Convert.ToDecimal(r.Element("BigBlind").Value),
                    Ante = Convert.ToDecimal(r.Element("Ante").Value),
                    MinutesPerBlind = Convert.ToInt32(r.Element("Duration").Value),
                    IsBreak = Convert.ToBoolean(r.Element("IsBreak").Value),
                    IsRebuyLevel = r.Element("IsRebuyLevel") != null ? Convert.ToBoolean(r.Element("IsRebuyLevel").Value) : false,
                    IsAddonLevel = r.Element("IsAddonLevel") != null ? Convert.ToBoolean(r.Element("IsAddonLevel").Value) : false,
                    ParentBlindset = blindset
                };
            blindset.Tourney = tournament;
            blindset.Blinds = blinds.ToObservableCollection();
        }

        /// <summary>
        /// Returns null if storage is disabled, the folder or file is missing, or the data cannot
        /// be read. In the last case the file is also deleted.
        /// </summary>
        public Blindset GetBlindsetFromStorage(string profileName, string fileName)
        {
            Blindset s = null;
            if (IsolatedStorageFile.IsEnabled)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.DirectoryExists(storageFolderBlindsets))
                {
                    if (store.FileExists(Path.Combine(storageFolderBlindsets, fileName)))
                    {
                        using (IsolatedStorageFileStream oFileStream = store.OpenFile(Path.Combine(storageFolderBlindsets, fileName), FileMode.Open))
                        {
                            try
                            {
                                DataContractSerializer oDataContractSerializer = new DataContractSerializer(typeof(Blindset));
                                s = (Blindset)oDataContractSerializer.ReadObject(oFileStream);
                                s.SetEachBlindToParentBlindset();
                                
                                // The name comes from the file, not the stored data. Marking the
                                // set loaded and not shipped makes LoadBlindset skip reloading it
                                // from a file.
                                s.ProfileName = profileName;
                                s.IsLoaded = true;
                                s.IsShipped = false;

                            }
                            catch
                            {
                                // Closed first, as an open file cannot be deleted.
                                oFileStream.Dispose();
                                DeleteBlindsetFromStorage(fileName);
                            }
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Any failure is swallowed. A missing file is left alone.
        /// </summary>
        public static void DeleteBlindsetFromStorage(string fileName)
        {
            try
            {
                if (IsolatedStorageFile.IsEnabled)
                {
                    IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                    if (store.FileExists(Path.Combine(storageFolderBlindsets, fileName)))
                    {
                        if (store.FileExists(Path.Combine(storageFolderBlindsets, fileName)))
                        {
                            store.DeleteFile(Path.Combine(storageFolderBlindsets, fileName));
                        }
                    }
                }
            }
            catch
            {
                // This is not crucial just swollow it dude
            }
        }

        /// <summary>
        /// Does nothing if storage is disabled or the user declines to overwrite an existing
        /// "&lt;fileName&gt;.xml". Only IsolatedStorageException is caught here. Other exceptions
        /// reach the caller.
        /// </summary>
        public void SaveBlindsetToStore(Common.Tourney.Tournament tournament, Blindset copyOfselectedBlindset, string fileName)
        {
            try
            {
                if (IsolatedStorageFile.IsEnabled)
                {
                    using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // True means go on with the save. It turns false only when the user
                        // declines to overwrite an existing file.
                        bool saveFile = true;
                        bool overwriteFile = false;
                        if (!store.DirectoryExists(storageFolderBlindsets)) { store.CreateDirectory(storageFolderBlindsets); }
                        string fileNameXml = fileName + ".xml";
                        if (store.FileExists(Path.Combine(storageFolderBlindsets, fileNameXml)))
                        {
                            overwriteFile = true;
                            if (UIHelper.MessageBoxAsk("Overwrite it with these blinds?", "Blinds already exists") != MessageBoxResult.OK)
                            {
                                saveFile = false;
                            }
                        }

                        if (saveFile)
                        {
                            if (!store.DirectoryExists(storageFolderBlindsets)) { store.CreateDirectory(storageFolderBlindsets); }

                            // Save the newly created blindset to the profiles and make it the selected blindset of the user
                            if (tournament.BlindSet.IsShipped || tournament.BlindSet.ProfileName != fileName)
                            {
                                copyOfselectedBlindset.FileURI = string.Empty;
                                copyOfselectedBlindset.IsShipped = false;
                                copyOfselectedBlindset.IsLoaded = true;
                                if (overwriteFile)
                                {
                                    // Remove the old one if not .IsShipped (we don't want to remove shipped ones)
                                    Blindset sToRemove = tournament.Blindsetprofiles.Profiles.Where(c => c.ProfileName == fileName).FirstOrDefault();
                                    // Shipped profiles with the same name are kept, so the list
                                    // can then hold two entries with one name. A file that is not
                                    // listed (saved by another instance of the app) has none.
                                    if (sToRemove != null && !sToRemove.IsShipped)
                                    {
                                        tournament.Blindsetprofiles.Profiles.Remove(sToRemove);
                                    }
                                }
                                // Before the last entry, like the profiles read at startup, which
                                // again needs a non-empty list.
                                tournament.Blindsetprofiles.Profiles.Insert(tournament.Blindsetprofiles.Profiles.Count - 1, copyOfselectedBlindset);
                                tournament.BlindSet = copyOfselectedBlindset;
                            }
                            else
                            {
                                copyOfselectedBlindset = tournament.BlindSet;
                            }

                            // Save to IsolatedStorage
                            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(
                                Path.Combine(storageFolderBlindsets, fileNameXml), FileMode.Create, store))
                            {
                                // Enter data into the user's selected file.
                                // Write the message to the stream and close it.
                                copyOfselectedBlindset.FileURI = fileName;
                                DataContractSerializer oDataContractSerializer = new DataContractSerializer(typeof(Blindset));
                                oDataContractSerializer.WriteObject(stream, copyOfselectedBlindset);
                            }

                            UIHelper.ShowAppMessage(SystemMessageType.Blinds, "Blinds saved successfully...", false, true);
                        }
                    }
                }
            }
            catch (IsolatedStorageException i)
            {
                MessageBox.Show("There was a problem accessing some settings - please contact support with this information - " + i.ToString());
            }
        }

    }
}
