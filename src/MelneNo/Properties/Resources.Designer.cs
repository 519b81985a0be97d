namespace MelneNo.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx, for the forms that show them.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("MelneNo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap close_notif => (Bitmap) ResourceManager.GetObject("close_notif");

        internal static Bitmap info => (Bitmap) ResourceManager.GetObject("info");

        internal static Bitmap notification_background => (Bitmap) ResourceManager.GetObject("notification_background");

        internal static Bitmap vdb_logo_notif => (Bitmap) ResourceManager.GetObject("vdb_logo_notif");

        internal static Bitmap warning => (Bitmap) ResourceManager.GetObject("warning");
    }
}
