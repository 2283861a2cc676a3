namespace IController.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx, in the form the resource designer writes.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("IController.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string InvalidNumber
        {
            get { return ResourceManager.GetString("InvalidNumber", Culture); }
        }

        internal static global::System.Drawing.Bitmap up
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("up", Culture); }
        }

        internal static global::System.Drawing.Bitmap down
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("down", Culture); }
        }
    }
}
