using System.Collections;
using System.Collections.Generic;

namespace EvdaFen.SelbeTia.Announcement
{
    /// <summary>
    /// One announcement popup: its title, text, buttons and whether it can be closed.
    /// </summary>
    public class AnnouncementData
    {
        private List<AnnouncementButtonData> buttons = new List<AnnouncementButtonData>();

        public AnnouncementData(int id, string title, string content, bool hasCloseButton)
        {
            this.Id = id;
            this.Title = title;
            this.Content = content;
            this.HasCloseButton = hasCloseButton;
        }

        public int Id { get; private set; }
        public string Title { get; private set; }
        public string Content { get; private set; }
        public bool HasCloseButton { get; private set; }

        public void AddButton(AnnouncementButtonData button)
        {
            this.buttons.Add(button);
        }

        /// <summary>
        /// The buttons in the order the server gave them.
        /// </summary>
        public List<AnnouncementButtonData> GetButtonList()
        {
            return this.buttons;
        }
    }
}
