/*
 * Builds a list of named colours and turns each packed 32-bit code into a WPF Color and a
 * SolidColorBrush for display. The list is either a short set of thirteen or a long alphabetical
 * set. The constructor chooses a loader, which replaces AvailableColors with fresh MyColor objects
 * that carry a name and a code. It then calls GetColorSet, which fills Value and ARGB on those
 * same objects in place. GetRandomColour draws from whatever list is current, using one Random
 * shared by every instance, while GetColorFromHexString is a static parser for eight-digit
 * AARRGGBB text that touches no instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Media;

namespace TourneyManager.Common
{
    /// <summary>
    /// Each instance owns its own list: two instances built the same way hold separate MyColor
    /// objects and separate brushes, though they share the one random generator.
    /// </summary>
    public class ColorUtilities
    {
        /// <summary>
        /// Public and settable, so a caller can swap in another list. Value and ARGB of the new
        /// entries stay unset until GetColorSet is called again. The list keeps the order in which
        /// its loader added the entries.
        /// </summary>
        [DataMember]
        public List<MyColor> AvailableColors { get; set; }

        /// <summary>
        /// Walks the current list and overwrites Value and ARGB on every entry from its ColorCode,
        /// so it can be rerun after codes change or the list is replaced. It changes the MyColor
        /// objects themselves, so anyone already holding one sees the new Value and ARGB. An empty
        /// list leaves nothing to do; a null list throws NullReferenceException at the foreach.
        /// </summary>
        public void GetColorSet()
        {
            foreach (MyColor c in AvailableColors)
            {
                // BitConverter lays the bytes out in the machine's own order. On the usual
                // little-endian machine, by[0] is the lowest byte of the code and by[3] the
                // highest. Only the first four bytes are read, which covers the whole code because
                // every code in both lists fits in 32 bits.
                byte[] by = BitConverter.GetBytes(c.ColorCode);
                // Taking the bytes highest first gives alpha, red, green and blue. Worked example:
                // Red is 4294901760, which is 0xFFFF0000. Its bytes come out as 00, 00, FF, FF, so
                // A=255, R=255, G=0, B=0, an opaque red. Transparent, 16777215 or 0x00FFFFFF,
                // yields alpha 0 with full red, green and blue.
                c.Value = Color.FromArgb(by[3], by[2], by[1], by[0]);
                // A new brush is made per entry from the colour just built, so no two MyColor
                // objects share a brush. The brush is a WPF DispatcherObject and is not frozen
                // here, so it belongs to the thread that ran the constructor or the later
                // GetColorSet call.
                c.ARGB = new SolidColorBrush(c.Value);
            }
        }

        /// <summary>
        /// When loadAllColours is true the long list is loaded, and when false the short one.
        /// Either way the finished object has every entry with Value and ARGB already set.
        /// </summary>
        public ColorUtilities(bool loadAllColours)
        {
            // The flag is read only here and is not stored, so later code can tell which list was
            // chosen only by inspecting AvailableColors.
            if (loadAllColours)
                LoadAllColours();
            else
                LoadStandardColours();

            // This call must follow the load because it reads AvailableColors; calling it first
            // would meet a null list and throw.
            GetColorSet();  //Binds the System.Windows.Media.Color to the MyColor object
        }

        private void LoadStandardColours()
        {
            // Thirteen common colours, each with the same name and code as its entry in the full
            // list, so both sets render those colours identically. Black is 4278190080, or
            // 0xFF000000, so it keeps full alpha rather than being transparent. A new list
            // replaces any earlier one rather than adding to it.
            AvailableColors = new List<MyColor>()
            {
                new MyColor(){ColorName = "White", ColorCode = 4294967295}, new MyColor(){ColorName = "Red", ColorCode = 4294901760}, new MyColor(){ColorName = "Orange", ColorCode = 4294944000}, new MyColor(){ColorName = "Yellow", ColorCode = 4294967040}, new MyColor(){ColorName = "Green", ColorCode = 4278222848}, new MyColor(){ColorName = "LightBlue", ColorCode = 4289583334}, new MyColor(){ColorName = "Blue", ColorCode = 4278190335}, new MyColor(){ColorName = "Pink", ColorCode = 4294951115}, new MyColor(){ColorName = "Purple", ColorCode = 4286578816}, new MyColor(){ColorName = "Maroon", ColorCode = 4286578688}, new MyColor(){ColorName = "Gray", ColorCode = 4286611584}, new MyColor(){ColorName = "Brown", ColorCode = 4289014314}, new MyColor(){ColorName = "Black", ColorCode = 4278190080}
            };
        }

        /// <summary>
        /// Fills the long list in alphabetical order by name. Some names share a code: Aqua and
        /// Cyan are both 4278255615, and Fuchsia and Magenta are both 4294902015, so they yield
        /// identical Color values. Transparent is the only entry whose top byte is zero. Every
        /// other code is at least 0xFF000000, so every other colour is fully opaque.
        /// </summary>
        private void LoadAllColours()
        {
            // The entries are built in a local list and published only at the end, so
            // AvailableColors never exposes a half-filled list while the adds run.
            List<MyColor> availcolors = new List<MyColor>();
            
            //Aliceblue, F0F8FF
            availcolors.Add(new MyColor() {ColorName = "Aliceblue", ColorCode = 4293982463 });
            //AntiqueWhite, FAEBD7
            availcolors.Add(new MyColor() { ColorName = "AntiqueWhite", ColorCode = 4294634455 });
            //Aqua, 00FFFF
            availcolors.Add(new MyColor() { ColorName = "Aqua", ColorCode = 4278255615 });
            //Aquamarine, 7FFFD4
            availcolors.Add(new MyColor() { ColorName = "Aquamarine", ColorCode = 4286578644 });
            //Azure, F0FFFF
            availcolors.Add(new MyColor() { ColorName = "Azure", ColorCode = 4293984255 });
            //Beige, F5F5DC
            availcolors.Add(new MyColor() { ColorName = "Beige", ColorCode = 4294309340 });
            //Bisque, FFE4C4
            availcolors.Add(new MyColor() { ColorName = "Bisque", ColorCode = 4294960324 });
            //Black, 000000
            availcolors.Add(new MyColor() { ColorName = "Black", ColorCode = 4278190080 });
            //BlanchedAlmond, FFEBCD
            availcolors.Add(new MyColor() { ColorName = "BlanchedAlmond", ColorCode = 4294962125 });
            //Blue, 0000FF
            availcolors.Add(new MyColor() { ColorName = "Blue", ColorCode = 4278190335 });
            //BlueViolet, 8A2BE2
            availcolors.Add(new MyColor() { ColorName = "BlueViolet", ColorCode = 4287245282} );
            //Brown, A52A2A
            availcolors.Add(new MyColor() { ColorName = "Brown", ColorCode = 4289014314 });
            //BurlyWood, DEB887
            availcolors.Add(new MyColor() { ColorName = "BurlyWood", ColorCode = 4292786311 });
            //CadetBlue, 5F9EA0
            availcolors.Add(new MyColor() { ColorName = "CadetBlue", ColorCode = 4284456608 });
            //Chartreuse, 7FFF00
            availcolors.Add(new MyColor() { ColorName = "Chartreuse", ColorCode = 4286578432 });
            //Chocolate, D2691E
            availcolors.Add(new MyColor() { ColorName = "Chocolate", ColorCode = 4291979550 });
            //Coral, FF7F50
            availcolors.Add(new MyColor() { ColorName = "Coral", ColorCode = 4294934352 });
            //CornflowerBlue, 6495ED
            availcolors.Add(new MyColor() { ColorName = "CornflowerBlue", ColorCode = 4284782061 });
            //Cornsilk, FFF8DC
            availcolors.Add(new MyColor() { ColorName = "Cornsilk", ColorCode = 4294965468 });
            //Crimson, DC143C
            availcolors.Add(new MyColor() { ColorName = "Crimson", ColorCode = 4292613180 });
            //Cyan, 00FFFF
            availcolors.Add(new MyColor() { ColorName = "Cyan", ColorCode = 4278255615 });
            //DarkBlue, 00008B
            availcolors.Add(new MyColor() { ColorName = "DarkBlue", ColorCode = 4278190219 });
            //DarkCyan, 008B8B
            availcolors.Add(new MyColor() { ColorName = "DarkCyan", ColorCode = 4278225803 });
            //DarkGoldenrod, B8860B
            availcolors.Add(new MyColor() { ColorName = "DarkGoldenrod", ColorCode = 4290283019 });
            //DarkGray, A9A9A9
            availcolors.Add(new MyColor() { ColorName = "DarkGray", ColorCode = 4289309097 });
            //DarkGreen, 006400
            availcolors.Add(new MyColor() { ColorName = "DarkGreen", ColorCode = 4278215680 });
            //DarkKhaki, BDB76B
            availcolors.Add(new MyColor() { ColorName = "DarkKhaki", ColorCode = 4290623339 });
            //DarkMagenta, 8B008B
            availcolors.Add(new MyColor() { ColorName = "DarkMagenta", ColorCode = 4287299723 });
            //DarkOliveGreen, 556B2F
            availcolors.Add(new MyColor() { ColorName = "DarkOliveGreen", ColorCode = 4283788079 });
            //DarkOrange, FF8C00
            availcolors.Add(new MyColor() { ColorName = "DarkOrange", ColorCode = 4294937600 });
            //DarkOrchid, 9932CC
            availcolors.Add(new MyColor() { ColorName = "DarkOrchid", ColorCode = 4288230092} );
            //DarkRed, 8B0000
            availcolors.Add(new MyColor() { ColorName = "DarkRed", ColorCode = 4287299584 });
            //DarkSalmon, E9967A
            availcolors.Add(new MyColor() { ColorName = "DarkSalmon", ColorCode = 4293498490 });
            //DarkSeaGreen, 8FBC8B
            availcolors.Add(new MyColor() { ColorName = "DarkSeaGreen", ColorCode = 4287609999 });
            //DarkSlateBlue, 483D8B
            availcolors.Add(new MyColor() { ColorName = "DarkSlateBlue", ColorCode = 4282924427 });
            //DarkSlateGray, 2F4F4F
            availcolors.Add(new MyColor() { ColorName = "DarkSlateGray", ColorCode = 4281290575 });
            //DarkTurquoise, 00CED1
            availcolors.Add(new MyColor() { ColorName = "DarkTurquoise", ColorCode = 4278243025 });
            //DarkViolet, 9400D3
            availcolors.Add(new MyColor() { ColorName = "DarkViolet", ColorCode = 4287889619 });
            //DeepPink, FF1493
            availcolors.Add(new MyColor() { ColorName = "DeepPink", ColorCode = 4294907027 });
            //DeepSkyBlue, 00BFFF
            availcolors.Add(new MyColor() { ColorName = "DeepSkyBlue", ColorCode = 4278239231} );
            //DimGray, 696969
            availcolors.Add(new MyColor() { ColorName = "DimGray", ColorCode = 4285098345} );
            //DodgerBlue, 1E90FF
            availcolors.Add(new MyColor() { ColorName = "DodgerBlue", ColorCode = 4280193279 });
            //Firebrick, B22222
            availcolors.Add(new MyColor() { ColorName = "Firebrick", ColorCode = 4289864226 });
            //FloralWhite, FFFAF0
            availcolors.Add(new MyColor() { ColorName = "FloralWhite", ColorCode = 4294966000 });
            //ForestGreen, 228B22
            availcolors.Add(new MyColor() { ColorName = "ForestGreen", ColorCode = 4280453922 }); 
            //Fuchsia, FF00FF
            availcolors.Add(new MyColor() { ColorName = "Fuchsia", ColorCode = 4294902015 });
            //Gainsboro, DCDCDC
            availcolors.Add(new MyColor() { ColorName = "Gainsboro", ColorCode = 4292664540 });
            //GhostWhite, F8F8FF
            availcolors.Add(new MyColor() { ColorName = "GhostWhite", ColorCode = 4294506751 });
            //Gold, FFD700
            availcolors.Add(new MyColor() { ColorName = "Gold", ColorCode = 4294956800 });
            //Goldenrod, DAA520
            availcolors.Add(new MyColor() { ColorName = "Goldenrod", ColorCode = 4292519200 });
            //Gray, 808080
            availcolors.Add(new MyColor() { ColorName = "Gray", ColorCode = 4286611584 });
            //Green, 008000
            availcolors.Add(new MyColor() { ColorName = "Green", ColorCode = 4278222848 });
            //GreenYellow, ADFF2F
            availcolors.Add(new MyColor() { ColorName = "GreenYellow", ColorCode = 4289593135 }); 
            //Honeydew, F0FFF0
            availcolors.Add(new MyColor() { ColorName = "Honeydew", ColorCode = 4293984240 });
            //HotPink, FF69B4
            availcolors.Add(new MyColor() { ColorName = "HotPink", ColorCode = 4294928820 }); 
            //IndianRed, CD5C5C
            availcolors.Add(new MyColor() { ColorName = "IndianRed", ColorCode = 4291648604 });
            //Indigo, 4B0082
            availcolors.Add(new MyColor() { ColorName = "Indigo", ColorCode = 4283105410 });
            //Ivory, FFFFF0
            availcolors.Add(new MyColor() { ColorName = "Ivory", ColorCode = 4294967280 });
            //Khaki, F0E68C
            availcolors.Add(new MyColor() { ColorName = "Khaki", ColorCode = 4293977740 });
            //Lavender, E6E6FA
            availcolors.Add(new MyColor() { ColorName = "Lavender", ColorCode = 4293322490} );
            //LavenderBlush, FFF0F5
            availcolors.Add(new MyColor() { ColorName = "LavenderBlush", ColorCode = 4294963445 });
            //LawnGreen, 7CFC00
            availcolors.Add(new MyColor() { ColorName = "LawnGreen", ColorCode = 4286381056} );
            //LemonChiffon, FFFACD
            availcolors.Add(new MyColor() { ColorName = "LemonChiffon", ColorCode = 4294965965 }); 
            //LightBlue, ADD8E6
            availcolors.Add(new MyColor() { ColorName = "LightBlue", ColorCode = 4289583334} );
            //LightCoral, F08080
            availcolors.Add(new MyColor() { ColorName = "LightCoral", ColorCode = 4293951616});
            //LightCyan, E0FFFF
            availcolors.Add(new MyColor() { ColorName = "LightCyan", ColorCode = 4292935679 });
            //LightGoldenrodYellow, FAFAD2
            availcolors.Add(new MyColor() { ColorName = "LightGoldenrodYellow", ColorCode = 4294638290 }); 
            //LightGray, D3D3D3
            availcolors.Add(new MyColor() { ColorName = "LightGray", ColorCode = 4292072403} );
            //LightGreen, 90EE90
            availcolors.Add(new MyColor() { ColorName = "LightGreen", ColorCode = 4287688336 });
            //LightPink, FFB6C1
            availcolors.Add(new MyColor() { ColorName = "LightPink", ColorCode = 4294948545} );
            //LightSalmon, FFA07A
            availcolors.Add(new MyColor() { ColorName = "LightSalmon", ColorCode = 4294942842 });
            //LightSeaGreen, 20B2AA
            availcolors.Add(new MyColor() { ColorName = "LightSeaGreen", ColorCode = 4280332970 }); 
            //LightSkyBlue, 87CEFA
            availcolors.Add(new MyColor() { ColorName = "LightSkyBlue", ColorCode = 4287090426 });
            //LightSlateGray, 778899
            availcolors.Add(new MyColor() { ColorName = "LightSlateGray", ColorCode = 4286023833 });
            //LightSteelBlue, B0C4DE
            availcolors.Add(new MyColor() { ColorName = "LightSteelBlue", ColorCode = 4289774814 });
            //LightYellow, FFFFE0
            availcolors.Add(new MyColor() { ColorName = "LightYellow", ColorCode = 4294967264 });
            //Lime, 00FF00
            availcolors.Add(new MyColor() { ColorName = "Lime", ColorCode = 4278255360 });
            //LimeGreen, 32CD32
            availcolors.Add(new MyColor() { ColorName = "LimeGreen", ColorCode = 4281519410 });
            //Linen, FAF0E6
            availcolors.Add(new MyColor() { ColorName = "Linen", ColorCode = 4294635750 });
            //Magenta, FF00FF
            availcolors.Add(new MyColor() { ColorName = "Magenta", ColorCode = 4294902015 });
            //Maroon, 800000
            availcolors.Add(new MyColor() { ColorName = "Maroon", ColorCode = 4286578688 });
            //MediumAquamarine, 66CDAA
            availcolors.Add(new MyColor() { ColorName = "MediumAquamarine", ColorCode = 4284927402 } ); 
            //MediumBlue, 0000CD
            availcolors.Add(new MyColor() { ColorName = "MediumBlue", ColorCode = 4278190285 });
            //MediumOrchid, BA55D3
            availcolors.Add(new MyColor() { ColorName = "MediumOrchid", ColorCode = 4290401747 }); 
            //MediumPurple, 9370DB
            availcolors.Add(new MyColor() { ColorName = "MediumPurple", ColorCode = 4287852763 }); 
            //MediumSeaGreen, 3CB371
            availcolors.Add(new MyColor() { ColorName = "MediumSeaGreen", ColorCode = 4282168177} );
            //MediumSlateBlue, 7B68EE
            availcolors.Add(new MyColor() { ColorName = "MediumSlateBlue", ColorCode = 4286277870} );
            //MediumSpringGreen, 00FA9A
            availcolors.Add(new MyColor() { ColorName = "MediumSpringGreen", ColorCode = 4278254234 });
            //MediumTurquoise, 48D1CC
            availcolors.Add(new MyColor() { ColorName = "MediumTurquoise", ColorCode = 4282962380} );
            //MediumVioletRed, C71585
            availcolors.Add(new MyColor() { ColorName = "MediumVioletRed", ColorCode = 4291237253 }); 
            //MidnightBlue, 191970
            availcolors.Add(new MyColor() { ColorName = "MidnightBlue", ColorCode = 4279834992 });
            //MintCream, F5FFFA
            availcolors.Add(new MyColor() { ColorName = "MintCream", ColorCode = 4294311930 });
            //MistyRose, FFE4E1
            availcolors.Add(new MyColor() { ColorName = "MistyRose", ColorCode = 4294960353 });
            //Moccasin, FFE4B5
            availcolors.Add(new MyColor() { ColorName = "Moccasin", ColorCode = 4294960309 });
            //NavajoWhite, FFDEAD
            availcolors.Add(new MyColor() { ColorName = "NavajoWhite", ColorCode = 4294958765 });
            //Navy, 000080
            availcolors.Add(new MyColor() { ColorName = "Navy", ColorCode = 4278190208} );
            //OldLace, FDF5E6
            availcolors.Add(new MyColor() { ColorName = "OldLace", ColorCode = 4294833638 });
            //Olive, 808000
            availcolors.Add(new MyColor() { ColorName = "Olive", ColorCode = 4286611456 });
            //OliveDrab, 6B8E23
            availcolors.Add(new MyColor() { ColorName = "OliveDrab", ColorCode = 4285238819 });
            //Orange, FFA500
            availcolors.Add(new MyColor() { ColorName = "Orange", ColorCode = 4294944000 });
            //OrangeRed, FF4500
            availcolors.Add(new MyColor() { ColorName = "OrangeRed", ColorCode = 4294919424 });
            //Orchid, DA70D6
            availcolors.Add(new MyColor() { ColorName = "Orchid", ColorCode = 4292505814 });
            //PaleGoldenrod, EEE8AA
            availcolors.Add(new MyColor() { ColorName = "PaleGoldenrod", ColorCode = 4293847210 });
            //PaleGreen, 98FB98
            availcolors.Add(new MyColor() { ColorName = "PaleGreen", ColorCode = 4288215960} );
            //PaleTurquoise, AFEEEE
            availcolors.Add(new MyColor() { ColorName = "PaleTurquoise", ColorCode = 4289720046 });
            //PaleVioletRed, DB7093
            availcolors.Add(new MyColor() { ColorName = "PaleVioletRed", ColorCode = 4292571283 });
            //PapayaWhip, FFEFD5
            availcolors.Add(new MyColor() { ColorName = "PapayaWhip", ColorCode = 4294963157 });
            //PeachPuff, FFDAB9
            availcolors.Add(new MyColor() { ColorName = "PeachPuff", ColorCode = 4294957753 });
            //Peru, CD853F
            availcolors.Add(new MyColor() { ColorName = "Peru", ColorCode = 4291659071 });
            //Pink, FFC0CB
            availcolors.Add(new MyColor() { ColorName = "Pink", ColorCode = 4294951115 });
            //Plum, DDA0DD
            availcolors.Add(new MyColor() { ColorName = "Plum", ColorCode = 4292714717 });
            //PowderBlue, B0E0E6
            availcolors.Add(new MyColor() { ColorName = "PowderBlue", ColorCode = 4289781990 });
            //Purple, 800080
            availcolors.Add(new MyColor() { ColorName = "Purple", ColorCode = 4286578816 });
            //Red, FF0000
            availcolors.Add(new MyColor() { ColorName = "Red", ColorCode = 4294901760 });
            //RosyBrown, BC8F8F
            availcolors.Add(new MyColor() { ColorName = "RosyBrown", ColorCode = 4290547599 });
            //RoyalBlue, 4169E1
            availcolors.Add(new MyColor() { ColorName = "RoyalBlue", ColorCode = 4282477025 });
            //SaddleBrown, 8B4513
            availcolors.Add(new MyColor() { ColorName = "SaddleBrown", ColorCode = 4287317267 });
            //Salmon, FA8072
            availcolors.Add(new MyColor() { ColorName = "Salmon", ColorCode = 4294606962} );
            //SandyBrown, F4A460
            availcolors.Add(new MyColor() { ColorName = "SandyBrown", ColorCode = 4294222944} );
            //SeaGreen, 2E8B57
            availcolors.Add(new MyColor() { ColorName = "SeaGreen", ColorCode = 4281240407 });
            //SeaShell, FFF5EE
            availcolors.Add(new MyColor() { ColorName = "SeaShell", ColorCode = 4294964718 });
            //Sienna, A0522D
            availcolors.Add(new MyColor() { ColorName = "Sienna", ColorCode = 4288696877 });
            //Silver, C0C0C0
            availcolors.Add(new MyColor() { ColorName = "Silver", ColorCode = 4290822336 });
            //SkyBlue, 87CEEB
            availcolors.Add(new MyColor() { ColorName = "SkyBlue", ColorCode = 4287090411 });
            //SlateBlue, 6A5ACD
            availcolors.Add(new MyColor() { ColorName = "SlateBlue", ColorCode = 4285160141} );
            //SlateGray, 708090
            availcolors.Add(new MyColor() { ColorName = "SlateGray", ColorCode = 4285563024} );
            //Snow, FFFAFA
            availcolors.Add(new MyColor() { ColorName = "Snow", ColorCode = 4294966010 });
            //SpringGreen, 00FF7F
            availcolors.Add(new MyColor() { ColorName = "SpringGreen", ColorCode = 4278255487 });
            //SteelBlue, 4682B4
            availcolors.Add(new MyColor() { ColorName = "SteelBlue", ColorCode = 4282811060} );
            //Tan, D2B48C
            availcolors.Add(new MyColor() { ColorName = "Tan", ColorCode = 4291998860 });
            //Teal, 008080
            availcolors.Add(new MyColor() { ColorName = "Teal", ColorCode = 4278222976 });
            //Thistle, D8BFD8
            availcolors.Add(new MyColor() { ColorName = "Thistle", ColorCode = 4292394968 });
            //Tomato, FF6347
            availcolors.Add(new MyColor() { ColorName = "Tomato", ColorCode = 4294927175 });
            //Transparent, 00FFFFFF
            availcolors.Add(new MyColor() { ColorName = "Transparent", ColorCode = 16777215 });
            //Turquoise, 40E0D0
            availcolors.Add(new MyColor() { ColorName = "Turquoise", ColorCode = 4282441936 });
            //Violet, EE82EE
            availcolors.Add(new MyColor() { ColorName = "Violet", ColorCode = 4293821166 });
            //Wheat, F5DEB3
            availcolors.Add(new MyColor() { ColorName = "Wheat", ColorCode = 4294303411 });
            //White, FFFFFF
            availcolors.Add(new MyColor() { ColorName = "White", ColorCode = 4294967295 });
            //WhiteSmoke, F5F5F5
            availcolors.Add(new MyColor() { ColorName = "WhiteSmoke", ColorCode = 4294309365} );
            //Yellow, FFFF00
            availcolors.Add(new MyColor() { ColorName = "Yellow", ColorCode = 4294967040 });
            //YellowGreen, 9ACD32
            availcolors.Add(new MyColor() { ColorName = "YellowGreen", ColorCode = 4288335154 });
            

            // Replaces whatever list was there. The new entries have no Value or ARGB until
            // GetColorSet runs, which the constructor does straight after this method returns.
            AvailableColors = availcolors;
        }
        

        /// <summary>
        /// Static, so one generator, seeded once, serves every ColorUtilities instance.
        /// System.Random is not thread-safe, so calls to GetRandomColour need to stay on one thread
        /// at a time.
        /// </summary>
        private static readonly Random rnd = new Random();

        /// <summary>
        /// Every entry has an equal chance. In the full list, a colour with two names, such as Aqua
        /// and Cyan, therefore comes up twice as often as a colour with a single name. A null
        /// AvailableColors throws NullReferenceException before Next runs.
        /// </summary>
        public MyColor GetRandomColour()
        {
            // One Random serves every call, so calls in quick succession still vary.
            // The upper bound of Next is exclusive, so the index runs from 0 to Count-1. With an
            // empty list, Next returns 0 and the indexer then throws ArgumentOutOfRangeException.
            return AvailableColors[rnd.Next(0, AvailableColors.Count)];
        }

        /// <summary>
        /// Parses text laid out as AARRGGBB: two hex digits per channel, alpha first, and no
        /// leading '#'. Example: "80FF0000" gives A=128, R=255, G=0, B=0, a half-transparent red.
        /// Six-digit RRGGBB text, like the codes in the comments above, fails: the last Substring
        /// needs eight characters and throws ArgumentOutOfRangeException. Characters past the
        /// eighth are ignored.
        /// </summary>
        public static Color GetColorFromHexString(string s)
        {
            // Convert.ToByte with base 16 accepts upper- or lower-case digits and throws
            // FormatException on any other character. A null string throws NullReferenceException
            // at the first Substring.
            byte a = Convert.ToByte(s.Substring(0, 2), 16);
            byte r = Convert.ToByte(s.Substring(2, 2), 16);
            byte g = Convert.ToByte(s.Substring(4, 2), 16);
            byte b = Convert.ToByte(s.Substring(6, 2), 16);
            // FromArgb takes alpha first, matching the string order, so no reordering is needed
            // here, unlike the reversed byte indexing in GetColorSet. The returned Color is a
            // value, so each call gives an independent copy with no brush attached.
            return Color.FromArgb(a, r, g, b);
        }
    }
}
