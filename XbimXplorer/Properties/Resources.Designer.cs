namespace XbimXplorer.Properties
{
    /// <summary>
    /// Strongly-typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("XbimXplorer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Expand_all
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Expand_all"))); }
        }

        internal static System.Drawing.Bitmap Default_all
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Default_all"))); }
        }

        internal static System.Drawing.Bitmap Default_Grey_all
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Default_Grey_all"))); }
        }
    }
}
