namespace Hybrid.My.Resources
{
    [global::Microsoft.VisualBasic.CompilerServices.StandardModule()]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.VisualBasic.HideModuleName()]
    internal sealed class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan is null))
                    resourceMan = new global::System.Resources.ResourceManager("Hybrid.Resources", typeof(global::Hybrid.My.Resources.Resources).Assembly);
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
