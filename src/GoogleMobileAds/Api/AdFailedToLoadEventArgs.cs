/*
 * Event arguments that carry a message for an ad that failed to load.
 */
namespace GoogleMobileAds.Api
{
    using System;

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }

        public AdFailedToLoadEventArgs()
        {
        }
    }
}
