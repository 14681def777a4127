// Stand-in for the called members of MahApps.Metro, which is not served here: the application's
// accent and theme are kept, not drawn; an accent's brush is a plain colour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, Color color)
        {
            Name = name;
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            Resources = new ResourceDictionary();
            Resources["AccentColorBrush"] = brush;
        }

        public string Name { get; private set; }

        public ResourceDictionary Resources { get; private set; }
    }

    public class AppTheme
    {
        public AppTheme(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class ThemeManager
    {
        private static readonly Dictionary<Application, Tuple<AppTheme, Accent>> styles = new Dictionary<Application, Tuple<AppTheme, Accent>>();

        /// <summary>
        /// Seven accents, fewer than MahApps ships; GetAccent gives null for any other name.
        /// </summary>
        public static List<Accent> Accents { get; } = new List<Accent>
        {
            new Accent("Red", Colors.Red), new Accent("Green", Colors.Green), new Accent("Blue", Colors.Blue),
            new Accent("Purple", Colors.Purple), new Accent("Orange", Colors.Orange), new Accent("Teal", Colors.Teal),
            new Accent("Steel", Colors.SlateGray),
        };

        public static Accent GetAccent(string name)
        {
            return Accents.FirstOrDefault(a => a.Name == name);
        }

        public static Tuple<AppTheme, Accent> DetectAppStyle(Application app)
        {
            Tuple<AppTheme, Accent> style;
            return styles.TryGetValue(app, out style) ? style : Tuple.Create(new AppTheme("BaseLight"), Accents[2]);
        }

        /// <summary>
        /// Only records the pair for DetectAppStyle, unlike MahApps, which swaps the application's
        /// theme and accent resource dictionaries.
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent accent, AppTheme theme)
        {
            styles[app] = Tuple.Create(theme, accent);
        }
    }
}
