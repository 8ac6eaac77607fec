/*
 * Holds one show for the controller: a pattern type, a flat list of RGB triples and the motion
 * settings. It turns the show into an ampersand-joined key=value string for one zone at a given
 * level. Instances come from the constructor, which fills in defaults for empty inputs, or from
 * the solid and off factories. Properties have private setters. Colors always passes through
 * toColors, which leaves a non-empty whole number of triples, so callers such as BraderixZone can
 * read entries 0..2 without checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.Devices
{
    public class BraderixShow
    {
        /// <summary>
        /// Trace sink shared by all instances; each logging call is skipped while it is null.
        /// </summary>
        public static Action<String> onConsole;
        /// <summary>
        /// Type for plain colour shows. isCustom tests against it, and BraderixZone.HSV compares a
        /// requested colour with the show's first colour only for shows of any other type.
        /// </summary>
        public const string typeCustom = "custom";
        /// <summary>
        /// Pattern value for a dark zone; BraderixZone.updateDetails treats every other pattern as
        /// on.
        /// </summary>
        public const string typeOff = "off";

        private string _Name = String.Empty;
        public string Name {
            get
            {
                return _Name;
            }
            private set
            {
                _Name = value;
            }
        }

        private string _Type = typeCustom;
        public string Type
        {
            get
            {
                return _Type;
            }
            private set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// Flat R,G,B list with three entries per colour, starting as one white triple.
        /// </summary>
        private int[] _Colors = new int[] { 255, 255, 255 };
        public int[] Colors {
            get
            {
                return _Colors;
            }
            private set
            {
                _Colors = value;
            }
        }

        /// <summary>
        /// Default direction, which the constructor also uses for null or empty input.
        /// </summary>
        private string _Direction = "r";
        public string Direction 
        {
            get
            {
                return _Direction;
            }
            private set
            {
                _Direction = value;
            }
        }

        private int _Speed;
        public int Speed
        {
            get
            {
                return _Speed;
            }
            private set
            {
                _Speed = value;
            }
        }

        private int _Gap;
        public int Gap
        {
            get
            {
                return _Gap;
            }
            private set
            {
                _Gap = value;
            }
        }

        private int _Other;
        public int Other
        {
            get
            {
                return _Other;
            }
            private set
            {
                _Other = value;
            }
        }

        private int _Pause;
        public int Pause
        {
            get
            {
                return _Pause;
            }
            private set
            {
                _Pause = value;
            }
        }

        /// <summary>
        /// Number of whole triples. toColors trims Colors to a multiple of three, so 6 entries give
        /// 2.
        /// </summary>
        public int ColorCount
        {
            get
            {
                return Colors.Length / 3;
            }
        }
        public bool isCustom
        {
            get
            {
                return Type == typeCustom;
            }
        }

        /// <summary>
        /// Null or empty name, type and direction fall back to empty, typeCustom and "r". Speed,
        /// gap, other and pause are stored unchecked. Example: colors "300,-5" clamps to 255,0, is
        /// trimmed to nothing as an incomplete triple and ends up white.
        /// </summary>
        public BraderixShow(string name, string type, string colors, string direction, int speed, int gap, int other, int pause)
        {
            Name = name ?? String.Empty;
            Type = String.IsNullOrEmpty(type) ? typeCustom : type;
            Colors = BraderixShow.toColors(colors);
            Direction = String.IsNullOrEmpty(direction) ? "r" : direction;
            Speed = speed;
            Gap = gap;
            Other = other;
            Pause = pause;
        }

        /// <summary>
        /// One-line dump for console tracing, listing the colours comma-joined.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<Name='{0}' Type='{1}' ColorCount={2} Colors=({3}) Direction='{4}' Speed={5} Gap={6} Other={7} Pause={8}>"
                , Name, Type, ColorCount, String.Join(",", Colors.Select(i => i.ToString()).ToArray()), Direction, Speed, Gap, Other, Pause);
        }

        /// <summary>
        /// One-colour custom show with each channel clamped to 0..255 before formatting, and all
        /// motion settings zero.
        /// </summary>
        public static BraderixShow solid(int red,int green,int blue)
        {
            if (onConsole != null) onConsole($"BRADERIX/Show/soliid(red={red}, green={green}, blue={blue})");
            return new BraderixShow(string.Empty, typeCustom, $"{clampByte(red)},{clampByte(green)},{clampByte(blue)}", "r", 0, 0, 0, 0);                                            
        }

        /// <summary>
        /// Returns a new black show with zeroed motion settings on each call.
        /// </summary>
        public static BraderixShow off()
        {
            if (onConsole != null) onConsole($"BRADERIX/Show/off()");
            // BraderixZone compares Pattern against typeOff to decide whether a zone is on, so the off
            // show must carry this type.
            return new BraderixShow(string.Empty, typeOff, "0,0,0", "r", 0, 0, 0, 0);
        }

        /// <summary>
        /// Splits on commas, silently drops pieces that do not parse as integers and clamps the
        /// rest to 0..255, then drops values from the end until the count is a multiple of three.
        /// Example: "10, 20,x,30,40" gives 10,20,30,40, and the trailing 40 is dropped to leave
        /// 10,20,30.
        /// </summary>
        private static int[] toColors(string colors)
        {
            if (onConsole != null) onConsole($"BRADERIX/Show/toColors(colors='{colors}')");

            List<int> list = new List<int>();
            string[] split = (colors ?? string.Empty).Split(',');
            foreach (string s in split) {
                int t;
                if (int.TryParse(s.Trim(), out t)) {
                    list.Add(clampByte(t));
                }
            }
            // Removing from the end discards an incomplete last colour instead of padding it.
            while ((list.Count % 3) != 0)
            {
                list.RemoveAt(list.Count - 1);
            }
            // Null, empty or fully invalid input becomes white, because BraderixZone indexes
            // Colors[0..2] without checking.
            if (list.Count == 0)
            {
                list.AddRange(new int[] { 255, 255, 255 });
            }
            return list.ToArray();
        }

        /// <summary>
        /// Limits to 0..255, so 300 becomes 255 and -5 becomes 0.
        /// </summary>
        private static int clampByte(int value)
        {
            return Math.Max(0, Math.Min(255, value));
        }

        /// <summary>
        /// Clamps level to 0..1, then multiplies each channel by it and truncates, so 255 at 0.5
        /// sends 127. Show_Power is always 1, so level 0 sends all-zero colours rather than a
        /// power-off. Name is not sent.
        /// </summary>
        public string query(int zone, double level)
        {
            if (onConsole != null) onConsole($"BRADERIX/Show/query(zone={zone}, level={level}) for {Name}");

            // Clean up.
            level = Math.Max(0, Math.Min(1, level));

            // Scale the colors by the level.
            string[] colors = Colors.Select(i => (int)(i * level)).Select(i => i.ToString()).ToArray();

            //  Build the output.
            List<KeyValuePair<string, string>> output = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Show_Type", Type),

                new KeyValuePair<string, string>("Show_Power", "1"),

                new KeyValuePair<string, string>("Show_Zone", zone.ToString()),
                new KeyValuePair<string, string>("Show_NumColors", ColorCount.ToString()),
                new KeyValuePair<string, string>("Show_Colors", String.Join(",", colors)),

                new KeyValuePair<string, string>("Show_Direction", Direction),
                new KeyValuePair<string, string>("Show_Speed", Speed.ToString()),
                new KeyValuePair<string, string>("Show_Gap", Gap.ToString()),
                new KeyValuePair<string, string>("Show_Other", Other.ToString()),
                new KeyValuePair<string, string>("Show_Pause", Pause.ToString())
            };
            // Pairs keep the order listed, for example
            // "Show_Type=custom&Show_Power=1&Show_Zone=3&Show_NumColors=1&Show_Colors=127,127,127&...".
            return string.Join("&", output.Select(i => $"{i.Key}={i.Value}").ToArray());
        }
    }
}
