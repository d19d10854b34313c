using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.Serialization;
using TourneyManager.Common;

namespace TourneyManager.Chips
{
    /// <summary>
    /// Reads and writes chipsets as XML: bundled files through LINQ to XML, user profiles as
    /// DataContractSerializer files in the isolated storage folder below.
    /// </summary>
    public class XMLUtils
    {
        private const string storageFolderChipsets = "Chipsets";

        /// <summary>
        /// Inserts each readable saved chipset before the last ("More...") entry.
        /// </summary>
        public void LoadChipsetsFromStorage(ChipsetProfiles chipsetProfiles)
        {
            if (IsolatedStorageFile.IsEnabled)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.DirectoryExists(storageFolderChipsets))
                    {
                        string[] fileNames = store.GetFileNames(Path.Combine(storageFolderChipsets, "*.xml"));

                        foreach (string fileName in fileNames)
                        {
                            // The profile name is the file name without its extension.
                            string profileName = Path.GetFileNameWithoutExtension(fileName);
                            Chipset c = GetChipsetFromStorage(profileName, fileName);
                            if (c != null)
                            {
                                chipsetProfiles.Profiles.Insert(chipsetProfiles.Profiles.Count - 1, c);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a Chipset root with Chip descendants holding ChipColour, ChipValue,
        /// NumberPerPlayer and TotalChipsInChipset. Each chip is sized for the tourney's players.
        /// </summary>
        public static void GetChipsetFromXML(Common.Tourney.Tournament tournament, Chipset chipset, string resourceURI)
        {
            XDocument xdoc = XDocument.Load(resourceURI);
            var chips =
                from r in xdoc.Descendants("Chip")
                select new Chip(tournament.NumberOfPlayers)
                {
                    ChipColour = Convert.ToUInt32(r.Element("ChipColour").Value),
                    ChipValue = Convert.ToDecimal(r.Element("ChipValue").Value),
                    NumberPerPlayer = Convert.ToInt32(r.Element("NumberPerPlayer").Value),
                    TotalChipsInChipset = Convert.ToInt32(r.Element("TotalChipsInChipset").Value)
                };
            // Tourney is set first, because the Chips setter hooks each chip's changes to it.
            chipset.Tourney = tournament;
            chipset.Chips = chips.ToObservableCollection();
        }

        /// <summary>
        /// Returns null when storage is disabled, the folder or file is missing, or the file cannot
        /// be deserialized. An unreadable file is deleted, so later loads no longer list it.
        /// </summary>
        public Chipset GetChipsetFromStorage(string profileName, string fileName)
        {
            Chipset c = null;
            if (IsolatedStorageFile.IsEnabled)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.DirectoryExists(storageFolderChipsets))
                {
                    if (store.FileExists(Path.Combine(storageFolderChipsets, fileName)))
                    {
                        using (IsolatedStorageFileStream oFileStream = store.OpenFile(Path.Combine(storageFolderChipsets, fileName), FileMode.Open))
                        {
                            try
                            {
                                DataContractSerializer oDataContractSerializer = new DataContractSerializer(typeof(Chipset));
                                c = (Chipset)oDataContractSerializer.ReadObject(oFileStream);

                                c.ProfileName = profileName;
                                // Loaded and not shipped: loading it uses these chips as they are.
                                c.IsLoaded = true;
                                c.IsShipped = false;
                            }
                            catch
                            {
                                // Closed first, as an open file cannot be deleted.
                                oFileStream.Dispose();
                                DeleteChipsetFromStorage(fileName);
                            }
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Does nothing when storage is disabled or the file is absent. Any exception is swallowed.
        /// </summary>
        public static void DeleteChipsetFromStorage(string fileName)
        {
            try
            {
                if (IsolatedStorageFile.IsEnabled)
                {
                    IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                    if (store.FileExists(Path.Combine(storageFolderChipsets, fileName)))
                    {
                        store.DeleteFile(Path.Combine(storageFolderChipsets, fileName));
                    }
                }
            }
            catch
            {
                // Not crucial, so it is swallowed.
            }
        }

        /// <summary>
        /// Saves the chips under the name, asking first before overwriting a saved set. A shipped
        /// set, or one saved under a new name, becomes a new profile and the current chipset.
        /// </summary>
        public void SaveChipsetToStore(Common.Tourney.Tournament tournament, Chipset copyOfselectedChipset, string fileName)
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
                        if (!store.DirectoryExists(storageFolderChipsets)) { store.CreateDirectory(storageFolderChipsets); }
                        string fileNameXml = fileName + ".xml";
                        if (store.FileExists(Path.Combine(storageFolderChipsets, fileNameXml)))
                        {
                            overwriteFile = true;
                            if (UIHelper.MessageBoxAsk("Overwrite it with these chips?", "Chipset already exists") != MessageBoxResult.OK)
                            {
                                saveFile = false;
                            }
                        }

                        if (saveFile)
                        {
                            // Save the new chipset to the profiles and make it the current chipset
                            if (tournament.ChipSet.IsShipped || tournament.ChipSet.ProfileName != fileName)
                            {
                                copyOfselectedChipset.FileURI = string.Empty;
                                copyOfselectedChipset.IsShipped = false;
                                copyOfselectedChipset.IsLoaded = true;
                                if (overwriteFile)
                                {
                                    // Shipped profiles with the same name are kept. A file that is
                                    // not listed (saved by another instance of the app) has none.
                                    Chipset cToRemove = tournament.Chipsetprofiles.Profiles.Where(c => c.ProfileName == fileName).FirstOrDefault();
                                    if (cToRemove != null && !cToRemove.IsShipped)
                                    {
                                        tournament.Chipsetprofiles.Profiles.Remove(cToRemove);
                                    }
                                }
                                tournament.Chipsetprofiles.Profiles.Insert(tournament.Chipsetprofiles.Profiles.Count - 1, copyOfselectedChipset);
                                tournament.ChipSet = copyOfselectedChipset;
                            }
                            else
                            {
                                copyOfselectedChipset = tournament.ChipSet;
                            }

                            // FileMode.Create replaces an existing file.
                            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(
                                Path.Combine(storageFolderChipsets, fileNameXml), FileMode.Create, store))
                            {
                                copyOfselectedChipset.FileURI = fileName;
                                DataContractSerializer oDataContractSerializer = new DataContractSerializer(typeof(Chipset));
                                oDataContractSerializer.WriteObject(stream, copyOfselectedChipset);
                            }

                            UIHelper.ShowAppMessage(SystemMessageType.Chips, "Chipset saved successfully...", false, true);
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
