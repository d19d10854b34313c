/*
 * Keeps a named, ordered collection of chips for a tournament and turns it into shareable text,
 * BBCode or an HTML fragment. Assigning Chips hooks every chip so that any change to one makes the
 * Tourney field reattach its chip and value handlers, and it rebuilds a view of the same chips
 * sorted by ChipValue. Chips added later through AddNewChip or InsertNewChip get the same hook, so
 * Tourney must be set before any chip raises PropertyChanged. The text output measures column
 * widths over all chips first, then pads each row to those widths. Both outputs take the per-chip
 * totals from each chip and the grand totals from the tournament passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Data;

using TourneyManager.Chips;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Chips
{
    /// <summary>
    /// A chipset profile: a validated name, load flags and the chips themselves. It raises
    /// PropertyChanged for "Chips" when chips are added or removed.
    /// </summary>
    public class Chipset : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string profileName;

        /// <summary>
        /// IgnoreDataMember keeps these members out of data-contract serialization. The name must
        /// be non-empty, at most 30 characters, and made only of letters, digits, whitespace, dots,
        /// underscores and hyphens.
        /// </summary>
        [IgnoreDataMemberAttribute()]
        [RegularExpression("^([a-zA-Z0-9\\s\\._-]+)$", ErrorMessage = "Letters and numbers only"), Required(ErrorMessage = "Please enter a chipset name"), StringLength(30, ErrorMessage = "{1} characters max")]
        [Display(Name = "Profile Name", Description = "The name of this chipset")]
        public string ProfileName
        {
            get { return this.profileName; }
            set
            {
                // ValidateProperty throws a ValidationException on an invalid value, such as null,
                // empty or a disallowed character, so the field keeps its old value.
                Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "ProfileName" });
                this.profileName = value;
            }
        }
        
        [IgnoreDataMemberAttribute()]
        public string FileName
        {
            // Derived from the profile name on every read. A null name yields just ".xml".
            get { return this.profileName + ".xml"; }
        }

        /// <summary>
        /// Only shipped chipsets are read from FileURI in LoadFromFile.
        /// </summary>
        [IgnoreDataMemberAttribute()]
        public bool IsShipped { get; set; }

        [IgnoreDataMemberAttribute()]
        public bool IsLoaded { get; set; }

        [IgnoreDataMemberAttribute()]
        public string FileURI { get; set; }

        /// <summary>
        /// Replaced only through the Chips setter, which also rebuilds chipsSorted over the new
        /// collection.
        /// </summary>
        private ObservableCollection<Chip> chips;
        private PagedCollectionView chipsSorted;

        private void OnPropertyChanged(String propertyName)
        {
            // Skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A public field, not a property. The chip handlers read it when a chip changes, not when
        /// the handler is attached.
        /// </summary>
        [IgnoreDataMemberAttribute()]
        public Tournament Tourney;

        public Chipset()
        {
            // Goes through the setter so that ChipsSorted exists from construction on.
            Chips = new ObservableCollection<Chip>();
        }

        public Chipset ShallowCopy()
        {
            // MemberwiseClone copies the fields. The copy shares the chips collection, the sorted
            // view, Tourney and the current PropertyChanged subscribers with the original.
            return (Chipset)this.MemberwiseClone();
        }

        public void LoadFromFile(Tournament tournament)
        {
            // A non-shipped chipset is only marked as loaded; nothing is read.
            if (this.IsShipped)
            {
                XMLUtils.GetChipsetFromXML(tournament, this, this.FileURI);
            }

            IsLoaded = true;
        }

        public void InsertNewChip(Tournament tournament, int index)
        {
            Chip newChip = this.CreateNewChip(tournament);
            // Inserts after the given position: index -1 puts the chip first, and Count - 1
            // appends it. Values outside that range make ObservableCollection throw
            // ArgumentOutOfRangeException.
            this.chips.Insert(index + 1, newChip);
            OnPropertyChanged("Chips");
        }

        public void AddNewChip(Tournament tournament)
        {
            Chip newChip = this.CreateNewChip(tournament);
            this.chips.Add(newChip);
            OnPropertyChanged("Chips"); 
        }

        private Chip CreateNewChip(Tournament tournament)
        {
            // Starts with the tournament's player count, a random colour, and a zero value and
            // count.
            Chip newChip = new Chip(tournament.NumberOfPlayers)
            {
                ChipColour = App.GetApp.ColorUtils.GetRandomColour().ColorCode,
                ChipValue = 0.0m,
                NumberPerPlayer = 0
            };
            // The handler uses the Tourney field, not the tournament argument, so the two should
            // refer to the same tournament.
            newChip.PropertyChanged += (sender, e) => { this.Tourney.AttachOnPropertyChangeEventsForChipsAndValue(); };
            return newChip;
        }

        public void DeleteChip(Tournament tournament, Chip chip)
        {
            this.chips.Remove(chip);
            // Makes the same tournament call that a chip's change handler makes, so the removal is
            // taken into account as an edit would be.
            tournament.AttachOnPropertyChangeEventsForChipsAndValue();
            OnPropertyChanged("Chips");
        }
        
        public PagedCollectionView ChipsSorted
        {
            get { return chipsSorted; }
        }

        public ObservableCollection<Chip> Chips
        {
            get { return chips; }
            set
            {
                // No null check: a null collection throws in the foreach.
                this.chips = value;
                foreach (Chip chip in this.Chips)
                {
                    chip.PropertyChanged += (sender, e) => { this.Tourney.AttachOnPropertyChangeEventsForChipsAndValue(); };
                }
                this.chipsSorted = new PagedCollectionView(this.Chips);
                // Only the view is ordered by ascending ChipValue. Chips keeps insertion order,
                // and both outputs list rows in that order.
                this.chipsSorted.SortDescriptions.Add(new SortDescription("ChipValue", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Builds a bold, sized title, a code block with a header line, a dashed rule and one
        /// padded row per chip, then the tournament totals and the formatter's footer.
        /// </summary>
        public StringBuilder GetTextOrBBCodeOutput(Tournament tournament, ClipboardCopyFormat clipboardCopyFormat)
        {
            //tab length of 8 looked like too much so I find 
            // 2 for bbcode to be better than 4 i.e. [b]View[/b] vs. [b]   View   [/b]
            // 8 for text (1 tab)
            int tabLength = 8; 
            // tabLength is the gap between the two column groups: 2 for BBCode, 8 for plain text.
            if (clipboardCopyFormat == ClipboardCopyFormat.BBCode)
            {
                tabLength = 2; //BBCode
            }
            else
            {
                tabLength = 8; //Text
            }
            int maxLengthNumberPerPlayer = 0;
            int maxLengthChipValue = 0;
            int maxLengthColorName = 0;
            int maxLengthTotalValuePerPlayer = 0;
            int maxLengthTotalChipsInPlay = 0;
            int maxLengthTotalValueInPlay = 0;
            // Enumerable.Max throws on an empty sequence, so widths are measured only when chips
            // exist. Otherwise they stay 0 and no rows are written.
            if (this.Chips.Count > 0)
            {
                // The widths come from the raw ToString lengths of the values, not from their
                // currency-formatted form.
                GetColumnMaxLengths(out maxLengthNumberPerPlayer, out maxLengthChipValue, out maxLengthColorName, 
                    out maxLengthTotalValuePerPlayer, out maxLengthTotalChipsInPlay, out maxLengthTotalValueInPlay);
            }
            
            OutputFormatter formatter = new OutputFormatter(clipboardCopyFormat);
            StringBuilder copyString = new StringBuilder();

            //get profile name and how many people
            copyString.Append(formatter.Size(formatter.Bold(string.Format("{0} ({1} players)", this.ProfileName, tournament.NumberOfPlayers.ToString())), 120));
            copyString.Append(formatter.NewLine());
            copyString.Append(formatter.NewLine());

            //row of info
            List<StringBuilder> chipDetailsStrings = new List<StringBuilder>();
            StringBuilder chipDetails;
            StringBuilder chipDetail;
            int currentLength = 0;
            int fillSpace = 0;
            int maxLengthOfParts = 0;
            foreach (Chip chip in this.Chips)
            {
                chipDetails = new StringBuilder();
                chipDetail = new StringBuilder();
                int currentMax = 0;

                //colour start
                chipDetails.Append(formatter.ColorStart(chip.ColourInfo.ColorName));
                
                // x value
                chipDetail.Append(chip.NumberPerPlayer);
                chipDetail.Append(" x ");
                chipDetail.Append(Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.ChipValue));

                // Width of the "N x V" part, where 3 counts " x ". With widest count 2 and widest
                // value 2 it is 7, so "5 x 25" (6 chars) gets fillSpace 2, one more than the gap
                // to full width.
                currentLength = maxLengthNumberPerPlayer + 3 + maxLengthChipValue;
                fillSpace = currentLength - chipDetail.Length + 1;
                Common.Utils.GetCharString(chipDetail, fillSpace);

                chipDetails.Append(chipDetail.ToString());

                // Records the padded length of the first part only. Colour markup goes into
                // chipDetails, never chipDetail, so it never counts toward alignment.
                currentMax = chipDetail.Length;
                chipDetail.Clear();

                // (colour value)
                chipDetail.Append(chip.ColourInfo.ColorName);
                chipDetail.Append(string.Format(" ({0})", Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.TotalValuePerPlayer)));
                
                chipDetails.Append(chipDetail);
                chipDetails.Append(formatter.ColorEnd());

                // Target end of the coloured part. Continuing the example with widest colour 5 and
                // widest per-player total 3: 7+1+5+3+3 = 19. A row with currentMax 8 plus "Red
                // (125)" (9) reaches 17, so fillSpace is 19-17+8 = 10 in text mode.
                currentLength = currentLength + 1 + maxLengthColorName + 3 + maxLengthTotalValuePerPlayer;
                currentMax = currentMax + chipDetail.Length;
                // maxLengthOfParts keeps the widest coloured part across all rows, so the header
                // can place its second title.
                if (currentMax > maxLengthOfParts)
                {
                    maxLengthOfParts = currentMax;
                }
                fillSpace = currentLength - currentMax + tabLength;
                Common.Utils.GetCharString(chipDetails, fillSpace);

                //total chips
                chipDetail.Clear();
                chipDetail.Append(chip.TotalChipsInPlay);
                chipDetails.Append(chipDetail);
                // The chip count is padded to the widest count before its value, so the opening
                // brackets line up.
                currentLength = maxLengthTotalChipsInPlay;
                fillSpace = currentLength - chipDetail.Length;
                Common.Utils.GetCharString(chipDetails, fillSpace);
                chipDetails.Append(string.Format(" ({0})", Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.TotalValueInPlay)));

                chipDetails.Append(formatter.NewLine());
                chipDetailsStrings.Add(chipDetails);
            }

            {
                string title1 = "Chips per Player";
                string title2 = "Total Chips & Value";
                StringBuilder titleAndValue = new StringBuilder();

                // Header, rule and rows sit between the formatter's code markers. The totals and
                // footer follow outside them.
                copyString.Append(formatter.CodeStart());

                //header
                titleAndValue.Append(formatter.Bold(title1));

                // The second title starts tabLength past the widest left part. For example, 17 + 8
                // - 16 ("Chips per Player") gives 9 spaces. The title length ignores the bold
                // markup.
                currentLength = maxLengthOfParts + tabLength - title1.Length;
                Common.Utils.GetCharString(titleAndValue, currentLength);

                titleAndValue.Append(formatter.Bold(title2));
                copyString.Append(titleAndValue.ToString());
                copyString.Append(formatter.NewLine());
                // The dash rule is as long as the header string, bold markup included.
                Common.Utils.GetCharString(copyString, "-", titleAndValue.ToString().Length);
                copyString.Append(formatter.NewLine());

                foreach (StringBuilder s in chipDetailsStrings)
                {
                    copyString.Append(s);
                }

                copyString.Append(formatter.CodeEnd());
                copyString.Append(formatter.NewLine());

                //totals
                copyString.Append(formatter.Bold("Chips per Player: "));
                // Grand totals are read from the tournament, not summed from this chipset's rows.
                copyString.Append(tournament.TotalTotalChipsPerPlayer);
                copyString.Append(string.Format(" ({0})", Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValuePerPlayer)));
                copyString.Append(formatter.NewLine());
                copyString.Append(formatter.Bold("Total Chips in Play: "));
                copyString.Append(tournament.TotalTotalChipsInPlay);
                copyString.Append(string.Format(" ({0})", Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValueInPlay)));
                copyString.Append(formatter.NewLine());
                copyString.Append(formatter.NewLine());

                //footer
                copyString.Append(formatter.MadeWithLink());

                return copyString;
            }
        }

        /// <summary>
        /// Writes an h2 title, a table with a header row, a spacer column and one row per chip,
        /// then a totals paragraph and a footer paragraph with a link. WriteString escapes names
        /// and values.
        /// </summary>
        public StringBuilder GetHtmlOutput(Tournament tournament)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Fragment conformance lets the writer emit several top-level elements (h2 and the p
            // elements) without a single root.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            StringBuilder copyString = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(copyString, settings))
            {
                //header
                xmlWriter.WriteStartElement("h2");
                xmlWriter.WriteString(string.Format("{0} ({1} players)", this.ProfileName, tournament.NumberOfPlayers.ToString()));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("p");
                // The table is written inside the first p. Both are closed after the chip rows.
                xmlWriter.WriteStartElement("table");
                //header row
                xmlWriter.WriteStartElement("tr");
                xmlWriter.WriteStartElement("td");
                xmlWriter.WriteStartElement("strong");
                xmlWriter.WriteString("Chips per Player");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                // An empty header cell over the spacer column, so the second title lines up with
                // the totals column.
                xmlWriter.WriteStartElement("td");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("td");
                xmlWriter.WriteStartElement("strong");
                xmlWriter.WriteString("Total Chips & Value");
                
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

                foreach (var chip in this.Chips)
                {
                    //data rows
                    xmlWriter.WriteStartElement("tr");
                    xmlWriter.WriteStartElement("td");
                    // The colour name is used directly as the CSS colour value.
                    xmlWriter.WriteAttributeString("style", string.Format("color: {0};", chip.ColourInfo.ColorName));
                    xmlWriter.WriteStartElement("strong");
                    xmlWriter.WriteString(chip.NumberPerPlayer.ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteString(string.Format(" x {0} {1} ({2})", 
                        Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.ChipValue),
                        chip.ColourInfo.ColorName, 
                        Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.TotalValuePerPlayer)));
                    xmlWriter.WriteEndElement();
                    //tab
                    xmlWriter.WriteStartElement("td");
                    // A fixed 10px spacer cell between the two data columns.
                    xmlWriter.WriteAttributeString("width", "10px");
                    xmlWriter.WriteString(" ");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("td");
                    xmlWriter.WriteString(string.Format("{0} ({1})", 
                        chip.TotalChipsInPlay.ToString(),
                        Common.Utils.ConvertToCurrencyWithDecimalsIfExist(chip.TotalValueInPlay)));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

                //totals
                xmlWriter.WriteStartElement("p");
                xmlWriter.WriteStartElement("strong");
                xmlWriter.WriteString("Chips per Player: ");
                xmlWriter.WriteEndElement();
                // WriteRaw is used because WriteString would escape the entity to "&amp;nbsp;".
                // The shorter label gets more spaces before its value.
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteString(string.Format("{0} ({1})", tournament.TotalTotalChipsPerPlayer,
                    Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValuePerPlayer)));
                // An element with no content is written by XmlWriter as a self-closing br.
                xmlWriter.WriteStartElement("br");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("strong");
                xmlWriter.WriteString("Total Chips in Play: ");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteRaw("&nbsp;");
                xmlWriter.WriteString(string.Format("{0} ({1})", tournament.TotalTotalChipsInPlay,
                    Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValueInPlay)));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("p");
                xmlWriter.WriteString("Made with ");
                xmlWriter.WriteStartElement("a");
                xmlWriter.WriteAttributeString("href", "http://www.ixrebex.com");
                xmlWriter.WriteString("IxreBex Tourney Manager");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            // Returned after the using block, because disposing the writer flushes any buffered
            // output into copyString.
            return copyString;
        }

        /// <summary>
        /// Each out value is the longest string length of its field across all chips.
        /// Enumerable.Max throws on an empty collection, hence the caller's count check.
        /// </summary>
        private void GetColumnMaxLengths(out int maxLengthNumberPerPlayer, out int maxLengthChipValue, out int maxLengthColorName,
            out int maxLengthTotalValuePerPlayer, out int maxLengthTotalChipsInPlay, out int maxLengthTotalValueInPlay)
        {

            // For example, counts 5, 20 and 100 give a width of 3.
            maxLengthNumberPerPlayer = this.Chips.Max(chip => chip.NumberPerPlayer.ToString().Length);
            maxLengthChipValue = this.Chips.Max(chip => chip.ChipValue.ToString().Length);
            maxLengthColorName = this.Chips.Max(chip => chip.ColourInfo.ColorName.Length);
            maxLengthTotalValuePerPlayer = this.Chips.Max(chip => chip.TotalValuePerPlayer.ToString().Length);
            maxLengthTotalChipsInPlay = this.Chips.Max(chip => chip.TotalChipsInPlay.ToString().Length);
            maxLengthTotalValueInPlay = this.Chips.Max(chip => chip.TotalValueInPlay.ToString().Length);

        }
    }
}
