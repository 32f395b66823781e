namespace ValviDor.Windows.Forms.Properties
{
  using System.CodeDom.Compiler;
  
  using System.Drawing;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Globalization;
  using System.Resources;
  using System.Runtime.CompilerServices;

  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class Resources
  {

    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if( object.ReferenceEquals( resourceMan, null ) )
        {
          System.Resources.ResourceManager temp = new System.Resources.ResourceManager( "ValviDor.Windows.Forms.Properties.Resources", typeof( Resources ).Assembly );
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
      get
      {
        return resourceCulture;
      }
      set
      {
        resourceCulture = value;
      }
    }

    internal static System.Drawing.Bitmap maximize
    {
      get
      {
        object obj = ResourceManager.GetObject( "maximize", resourceCulture );
        return ( (Bitmap)( obj ) );
      }
    }

    internal static System.Drawing.Bitmap minimize
    {
      get
      {
        object obj = ResourceManager.GetObject( "minimize", resourceCulture );
        return ( (Bitmap)( obj ) );
      }
    }
  }
}
