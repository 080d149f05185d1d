using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using MPAtool2.ViewModel;

namespace MPAtool2.Data
{
    /// <summary>
    /// A collection with a group title, used as one letter section of the artist list.
    /// </summary>
    public class GroupedOC<T> : ObservableCollection<T> // New class, deriving from an ObservableCollection of generic type, with a title for the group.
    {
        public string Title { get; set; } // This is the group key, a single letter.
        public GroupedOC(string name) // This is using a constructor based on the title.
        {
            Title = name; // Setting the title when a new grouped collection is called.
        }

        public bool HasItems
        {
            get
            {
                return (this.Count != 0);
            }
            // The empty setter makes the property writable for bindings but ignores any value
            // written.
            private set { }
        }
    }

    public static class CollectionHelpers // A static class helper method - helping us to create new ObservableCollection that we can group.
    {
        /// <summary>
        /// Builds one group per character of the alphabet string, in that order, including empty
        /// groups, so the list always shows every letter.
        /// </summary>
        public static ObservableCollection<GroupedOC<ArtistViewModel>> CreateGroupedOC(ObservableCollection<ArtistViewModel> InitialArtistsList) // Takes the list of artists and groups them by their key letter.
        {
            ObservableCollection<GroupedOC<ArtistViewModel>> list = new ObservableCollection<GroupedOC<ArtistViewModel>>(); // A new <List> of out custom Observable collection type.

            var query = (from i in InitialArtistsList
                         orderby i.Name ascending
                         select i).ToList();

            // Artists whose Key matches none of these characters appear in no group at all.
            string alphabet = "#abcdefghijklmnopqrstuvwxyz@";

            if ((System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU"))
            {
                // On Russian culture the Cyrillic letters come first and the Latin groups follow.
                alphabet = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя#abcdefghijklmnopqrstuvwxyz@";
            }

            foreach (char c in alphabet) // For each title make a new Grouped Observable Collection, then add the contents to that oc.
            {
                GroupedOC<ArtistViewModel> g = new GroupedOC<ArtistViewModel>("" + c);
                var query2 = (from i in query
                              where i.Key == c.ToString()
                              select i).ToList();
                foreach (var it in query2)
                {
                    g.Add(it);
                }
                list.Add(g);
            }

            return list; // Finally return the List containing all the new Observable Collections by title... or key in this case.
        }
    }
}
