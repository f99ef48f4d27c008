using UnityEngine;

namespace EvdaFen.SelbeTia.Announcement
{
    /// <summary>
    /// Data regarding a set of announcement popups
    /// </summary>
    public class AnnouncementButtonData
    {
        /// <summary>
        /// Holds one button's title and optional link. The values are fixed at construction and
        /// exposed read-only.
        /// </summary>
        private string  buttonTitle = string.Empty;
        private string  link        = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvdaFen.SelbeTia.Announcement.AnnouncementButtonData"/> class.
        /// </summary>
        /// <param name="title">
        /// The title for the button
        /// </param>
        /// <param name="link">
        /// A link to open on button press.  If not included, no link will be opened.
        /// </param>
        public AnnouncementButtonData(string title, string link = "")
        {
            this.buttonTitle = title;
            this.link        = link;
        }

        /// <summary>
        /// Gets the title of the button.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            // Returns the title as given, which can be null if null was passed.
            get { return this.buttonTitle; }
        }

        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <value>
        /// A URL Link as a string.
        /// </value>
        public string Link
        {
            get { return this.link; }
        }
    }
}
