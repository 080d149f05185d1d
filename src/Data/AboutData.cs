/*
 * Supplies the fixed content of an about screen: a list of translation credits and a list of
 * version notes. Both lists are built once, when an AboutData is constructed, by two private
 * builder methods and are stored in properties that outside code cannot replace. Nothing is
 * reloaded afterwards, so localized strings read during construction stay as they were at that
 * moment. Each translation entry carries its own flag image and a completion flag, and an opacity
 * value is derived from that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using MPAtool2.Localization;

namespace MPAtool2.Data
{

    public class AboutData
    {
        /// <summary>
        /// One credit row: the language name as shown, the translator text, a flag image and
        /// whether the translation is finished. The constructor sets all four values, and the
        /// setters stay public, so any of them can be changed later.
        /// </summary>
        public class Translation
        {
            private string language;
            public string Language
            {
                get { return language; }
                set { language = value; }
            }
            private string translator;
            public string Translator
            {
                get { return translator; }
                set { translator = value; }
            }
            private BitmapImage flag;
            public BitmapImage Flag
            {
                get { return flag; }
                set { flag = value; }
            }

            private bool completed;
            public bool IsCompleted
            {
                get { return completed; }
                set { completed = value; }
            }

            /// <summary>
            /// Computed on each read rather than stored: 1 for a completed translation and 0.3
            /// otherwise, so Deutsch gives 1 and Dansk gives 0.3. No change notification is raised,
            /// so a binding is not told when IsCompleted changes afterwards.
            /// </summary>
            public double Opacity
            {
                get	
                {
	                if(IsCompleted) return 1;
                    else return 0.3;
                }
            }

            /// <summary>
            /// _flagpath is wrapped in a relative Uri, as with the /Images/Flags paths below. A
            /// null path makes the Uri constructor throw.
            /// </summary>
            public Translation(string _language, string _translator, string _flagpath, bool _completed)
            {
                Language = _language;
                Translator = _translator;
                IsCompleted = _completed;
                Flag = new BitmapImage();
                Flag.UriSource = new Uri(_flagpath, UriKind.Relative);
            }
        }

        /// <summary>
        /// Filled once by the constructor. The private setter stops outside code from swapping the
        /// list, but callers can still add or remove entries through the getter.
        /// </summary>
        private List<Translation> translations;
        public List<Translation> Translations
        {
            get { return translations; }
            private set { translations = value; }
        }

        /// <summary>
        /// One release note: a version label and its change text. Within the text, lines are
        /// separated by \n and each starts with a bullet character.
        /// </summary>
        public class Changelog
        {
            private string version;
            public string Version
            {
                get { return version; }
                set { version = value; }
            }
            private string changes;
            public string Changes
            {
                get { return changes; }
                set { changes = value; }
            }

            public Changelog(string _version, string _changes)
            {
                Version = _version;
                Changes = _changes;
            }
        }

        private List<Changelog> changelogs;
        public List<Changelog> Changelogs
        {
            get { return changelogs; }
            private set { changelogs = value; }
        }

        /// <summary>
        /// Each builder returns a new list, so every AboutData instance holds its own copies of
        /// both lists.
        /// </summary>
        public AboutData()
        {
            Translations = GetTranslations();
            Changelogs = GetChangelog();
        }

        /// <summary>
        /// Entries are added in display order and List keeps insertion order, so the
        /// add-translation row stays last. The completion flags are fixed here: five entries,
        /// including that last row, are true and so get opacity 1.
        /// </summary>
        private List<Translation> GetTranslations()
        {
            List<Translation> trans = new List<Translation>();
            trans.Add(new Translation("Čestina", "TranslatorA, TranslatorB", "/Images/Flags/Czech_Republic.png", true)); 
            trans.Add(new Translation("Deutsch", "TranslatorC", "/Images/Flags/Germany.png", true));
            trans.Add(new Translation("Dansk", "TranslatorD", "/Images/Flags/Denmark.png" ,false));
            trans.Add(new Translation("Español", "TranslatorE", "/Images/Flags/Spain.png", false));
            trans.Add(new Translation("Française", "TranslatorF", "/Images/Flags/France.png", false));
            trans.Add(new Translation("Magyar", "TranslatorG", "/Images/Flags/Hungary.png", true));
            trans.Add(new Translation("Italiano", "TranslatorH", "/Images/Flags/Italy.png", false));
            trans.Add(new Translation("日本語", "TranslatorI", "/Images/Flags/Japan.png", false));
            trans.Add(new Translation("한국말", "TranslatorJ", "/Images/Flags/South_Korea.png", true));
            trans.Add(new Translation("Nederlands", "TranslatorK", "/Images/Flags/Netherlands.png", false));
            trans.Add(new Translation("Polski", "TranslatorL", "/Images/Flags/Poland.png", false));
            trans.Add(new Translation("Português", "TranslatorM", "/Images/Flags/Portugal.png", false));
            trans.Add(new Translation("Português (Brasil)", "TranslatorN, TranslatorO", "/Images/Flags/Brazil.png", false));
            trans.Add(new Translation("Русский", "TranslatorP, unknown", "/Images/Flags/Russian_Federation.png", false));
            trans.Add(new Translation("Suomi", "TranslatorQ, TranslatorR", "/Images/Flags/Finland.png", false)); 
            trans.Add(new Translation("Türkçe", "TranslatorS, TranslatorT", "/Images/Flags/Turkey.png", false));
            trans.Add(new Translation("中文(简体)", "TranslatorI", "/Images/Flags/China.png", false));
            trans.Add(new Translation("中文(繁體)", "TranslatorU", "/Images/Flags/Taiwan.png", false));
            // Unlike the other rows, this row's language and translator text come from localized
            // resources, read at construction time. Its completed flag keeps it at full opacity.
            trans.Add(new Translation(AppResources.AddTranslation, AppResources.AddTranslationSub, "/Images/Flags/FlagAdd.png", true));

            return trans;
        }

        /// <summary>
        /// The list runs from the newest version label down to the oldest, and nothing sorts it
        /// afterwards.
        /// </summary>
        private List<Changelog> GetChangelog()
        {
            List<Changelog> changes = new List<Changelog>();
            changes.Add(new Changelog("Beta 1.5.1", "• hotfix\n• New update notification: Download updates directly"));
            changes.Add(new Changelog("Beta 1.5", "• added czech, finnish, danish\n• new function to auto add random pictures\n• improved code\n• set color depth to 32 bit"));
            changes.Add(new Changelog("Beta 1.4.1","• added russian, turkish and polish"));
            changes.Add(new Changelog("Beta 1.4","• new update notification service (uses c4f toolkit)\n• spanish and portuguese added\n• updated other languages\n• fixed the new added bug from 1.3"));
            changes.Add(new Changelog("Beta 1.3","• Changed GUI\n• fixed bugs ... added new ones"));
            changes.Add(new Changelog("Beta 1.2", "• interop unlock is not longer required"));
            changes.Add(new Changelog("Beta 1.1.2", "• chinese (traditional) added"));
            changes.Add(new Changelog("Beta 1.1.1", "• minor bugfixes, dutch and russian added"));
            changes.Add(new Changelog("Beta 1.1", "• more languages ( italian, hungarian )"));
            // Long notes are joined with + across source lines. Each piece begins with \n, so the
            // result still has one bullet per line.
            changes.Add(new Changelog("Beta 1.0", "• add more pictures without application restart\n• delete all dummies at at once "
                + "\n• fixed some gui bugs with light theme"
                + "\n• multilanguage support for english, german, frensh, spanisch"
                + "\n• new icon and splashscreen"));
            changes.Add(new Changelog("0.5","• settings page: individual quality settings and option for thumbnail mode for the picture list"));
            changes.Add(new Changelog("0.4","• reduced imagequality to avoid glitches and lags\n• some layout improvements"
                + "\n• integration into musichub\n• you can now choose pictures from your local storage"));
            changes.Add(new Changelog("0.3","• added longlistselector to artistselection\n• abillity to add pictures by internet link"
                + "\n• edit artist names to fix misspellings in lastfm search\n• new application icon (thx to IconDesigner)"));
            changes.Add(new Changelog("0.2","• new preview function shows how widescreen pictures look croped to a 800x480 (lock)screen"));
            changes.Add(new Changelog("0.1.1","• auto resize to height 800px"));

            return changes;
        }

    }
}
