/*
 * Loads an HTML-to-PDF library at run time through reflection and wraps its converter, options and
 * document types. EnsureLoaded must run first: it finds the library among loaded assemblies or
 * loads it by name, checks its version, and caches the reflected members in static fields that
 * every other method reads. Callers then create a document, convert HTML into it and save it to a
 * stream, optionally adjusting or round-tripping the options as bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.Security;
using App.Internal;

namespace App.Internal
{
    internal class PdfBridge
    {
        /// <summary>
        /// Shared by all callers; filled under the lock in EnsureLoaded and null before it runs.
        /// </summary>
        static Assembly pdfAssembly;
        static PropertyInfo optionsProperty;
        static PropertyInfo baseUrlProperty;
        static Type documentType;
        static MethodInfo convertHtmlMethod;
        static MethodInfo saveMethod;
        static MethodInfo serializeMethod;
        static MethodInfo deserializeMethod;
        public static void EnsureLoaded()
        {
            lock(typeof(PdfBridge))
            {
                // Once the assembly is cached the lookup has already run, so later calls return at
                // once.
                if(pdfAssembly!=null)
                    return;
                try
                {
                    Assembly[] assemblies=AppDomain.CurrentDomain.GetAssemblies();
                    foreach(Assembly assembly in assemblies)
                    {
                        AssemblyName assemblyName=assembly.GetName();
                        // Lowercasing first means a loaded assembly whose name differs only in
                        // case still matches; the first match wins.
                        String name=assemblyName.Name.ToLower();
                        if(name=="eo.pdf"){pdfAssembly=assembly;break;}
                    }
                    try
                    {
                        // Loads by name only when no loaded assembly matched; any load failure
                        // becomes a message about the bin directory.
                        if(pdfAssembly==null)pdfAssembly=Assembly.Load("VELTELIX.Pdf");
                    }
                    catch
                    {
                        throw new Exception("Can not load VELTELIX.Pdf.dll. Please make sure VELTELIX.Pdf.dll is in your application's bin directory.");
                    }
                    Version minVersion=new Version(3,0,68,2);
                    if(pdfAssembly.GetName().Version.CompareTo(minVersion)<0)throw new 
                    Exception("This version of ASPXToPDF requires VELTELIX.Pdf.dll 3.0.68.2 and above.");
                    Type converterType=pdfAssembly.GetType("VELTELIX.Pdf.HtmlToPdf");
                    optionsProperty=converterType.GetProperty("Options",BindingFlags.Static|BindingFlags.Public);
                    Type optionsType=pdfAssembly.GetType("VELTELIX.Pdf.HtmlToPdfOptions");
                    baseUrlProperty=optionsType.GetProperty("BaseUrl");
                    documentType=pdfAssembly.GetType("VELTELIX.Pdf.PdfDocument");
                    // The overload is chosen by its exact parameter list, a String followed by the
                    // document type.
                    convertHtmlMethod=converterType.GetMethod("ConvertHtml",new Type[]{typeof(
                    String),documentType});
                    saveMethod=documentType.GetMethod("Save",new Type[]{typeof(Stream)});
                    // Serialize and Deserialize may resolve to null; the wrappers below check for
                    // that.
                    serializeMethod=optionsType.GetMethod("Serialize");
                    deserializeMethod=optionsType.GetMethod("Deserialize",new Type[]{typeof(byte[]),optionsType});
                }
                catch(Exception ex)
                {
                    // Security exceptions are wrapped with a trust-level hint; all others are
                    // rethrown unchanged.
                    if(ex is System.Security.SecurityException)throw new Exception("Insufficient permissions to start ASPXToPDF, please check whether your application's trust level is set to full.",
                    ex);
                    throw;
                }
            }
        }
        public static Object GetOptions()
        {
            // The options come from a static property, so they are shared by every conversion.
            return optionsProperty.GetValue(null,null);
        }
        public static void SetBaseUrl(String baseUrl)
        {
            Object options=optionsProperty.GetValue(null,null);
            baseUrlProperty.SetValue(options,baseUrl,null);
        }
        public static byte[] SerializeOptions()
        {
            if(serializeMethod!=null)
            {
                Object options=optionsProperty.GetValue(null,null);
                Object data=serializeMethod.Invoke(options,new Object[0]);
                return(byte[])data;
            }
            // Null means the library offers no Serialize method.
            return null;
        }
        public static void DeserializeOptions(byte[] data)
        {
            // Skips null data or a missing Deserialize; otherwise the static call writes into the
            // shared options object.
            if(data!=null)
            {
                if(deserializeMethod!=null)
                {
                    Object options=optionsProperty.GetValue(null,null);
                    deserializeMethod.Invoke(null,new Object[]{data,options});
                }
            }
        }
        public static Object CreateDocument()
        {
            // Uses the document type's public parameterless constructor.
            return Activator.CreateInstance(documentType);
        }
        public static object ConvertHtml(String html,Object document)
        {
            return convertHtmlMethod.Invoke(null,new Object[]{html,document});
        }
        public static void SaveDocument(Object document,Stream stream)
        {
            saveMethod.Invoke(document,new Object[]{stream});
        }
    }
    internal class ASPXToPDFDesigner:ControlDesigner
    {
        /// <summary>
        /// Shown in the designer in place of the control's runtime output.
        /// </summary>
        public override String GetDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml("Call RenderAsPDF to render page as PDF file.");
        }
    }
}
