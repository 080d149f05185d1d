using MPAtool2.Localization;
namespace MPAtool2
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One shared instance so XAML bindings can reach the static resource strings through an
        /// instance property.
        /// </summary>
        private static AppResources localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return localizedResources; } }
    }
}
