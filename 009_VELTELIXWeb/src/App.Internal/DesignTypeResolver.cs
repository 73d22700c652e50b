using System;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace App.Internal {
  internal class DesignTypeResolver : ITypeResolutionService {

    public void ReferenceAssembly(System.Reflection.AssemblyName name) {
    }

    public System.Reflection.Assembly GetAssembly(System.Reflection.AssemblyName name, bool throwOnError) {
      // Matching is done on the lower-cased simple name, so any assembly name containing this text
      // matches.
      if(name.Name.ToLower().IndexOf("eo.web")>=0) {
        return typeof(VELTELIX.Web.WebControl).Assembly;
      }
      return null;
    }

    System.Reflection.Assembly ITypeResolutionService.GetAssembly(System.Reflection.AssemblyName name) {
      return null;
    }

    public Type GetType(string name, bool throwOnError, bool ignoreCase) {
      return null;
    }

    Type ITypeResolutionService.GetType(string name, bool throwOnError) {
      return null;
    }

    Type ITypeResolutionService.GetType(string name) {
      return null;
    }

    public string GetPathOfAssembly(System.Reflection.AssemblyName name) {
      return null;
    }
  }

  internal class WebFormReferenceManager : IWebFormReferenceManager {

    public string GetRegisterDirectives() {
      return null;
    }

    public Type GetObjectType(string tagPrefix, string typeName) {
      return null;
    }

    public string GetTagPrefix(Type objectType) {
      // The prefix check requires the namespace text at position zero, so it must be a true prefix
      // of the full name.
      return objectType.FullName.IndexOf("VELTELIX.Web")==0 ? "eo" : "asp";
    }
  }

  internal class DesignSite : ISite {
    public IComponent Component
    {
      get { return null; }
    }

    public IContainer Container
    {
      get { return null; }
    }

    public bool DesignMode
    {
      get { return true; }
    }

    public string Name
    {
      get { return null; }
      // Assigned names are discarded, so Name always reads as null.
      set { }
    }

    public object GetService(Type serviceType) {
      return null;
    }
  }

}
