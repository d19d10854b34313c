namespace TourneyManager.Chips.Resources
{
    /// <summary>
    /// Class ResourceWrapper.
    /// </summary>
    public class ResourceWrapper
    {
        /// <summary>
        /// This gives XAML an instance it can hold as a resource, since ChipCalculatorViewStrings
        /// exposes its strings only as static properties.
        /// </summary>
        private ChipCalculatorViewStrings appString;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceWrapper"/> class.
        /// </summary>
        public ResourceWrapper()
        {
            appString = new ChipCalculatorViewStrings();
        }

        /// <summary>
        /// Gets the app strings.
        /// </summary>
        /// <value>The app strings.</value>
        public ChipCalculatorViewStrings AppStrings
        {
            get
            {
                return appString;
            }
        }
    }
}
