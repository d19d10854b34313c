namespace TourneyManager.Common.Tourney
{
    /// <summary>
    /// The look of one box on the timer screen, and whether it is shown.
    /// </summary>
    public class BoxConfiguration : DataChangedNotify
    {
        private bool isVisible;

        public int BoxConfigurationIndex { get; set; }

        public string BoxConfigurationName { get; set; }

        public double BackgroundOpacity { get; set; }

        public BackgroundType BackgroundType { get; set; }

        public BackgroundProfile CurrentBackgroundProfile { get; set; }

        public uint BorderColor { get; set; }

        public double BorderThickness { get; set; }

        public uint BackgroundColor { get; set; }

        /// <summary>
        /// Closing a box sets this false, and boxes bound to it hide.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }
    }
}
