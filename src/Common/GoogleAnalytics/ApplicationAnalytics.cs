namespace TourneyManager.Common.GoogleAnalytics
{
    using System;
    using System.ComponentModel.Composition;
    using Microsoft.WebAnalytics;

    /// <summary>
    /// Class for Google Analytics custom metrics
    /// </summary>
    public class ApplicationAnalytics
    {
        /// <summary>
        /// The imported action that logs an analytics event
        /// </summary>
        [Import("Log")]
        public Action<AnalyticsEvent> Log { get; set; }

        /// <summary>
        /// Create a new instance
        /// </summary>
        public ApplicationAnalytics()
        {
            // Fills Log from the MEF container. An export named "Log" must be available by then,
            // or composition fails here.
            CompositionInitializer.SatisfyImports(this);
        }

        /// <summary>
        /// Log an action event
        /// </summary>
        /// <param name="actionValue">The value of the action</param>
        /// <param name="actionName">The name of the action</param>
        public void TrackAction(string actionValue, string actionName)
        {
            // ObjectType is the runtime class name, so a subclass reports its own name.
            AnalyticsEvent evt = new AnalyticsEvent
            {
                ActionValue = actionValue,
                Name = actionName,
                ObjectType = this.GetType().Name
            };
            this.Log(evt);
        }
    }
}
