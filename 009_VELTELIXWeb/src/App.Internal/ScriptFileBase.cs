/*
 * Generates a script file at a URL's mapped path and produces the matching script tag for
 * rendering. The static cache, shared by every subclass and guarded by a type-wide lock, maps each
 * URL to its tag, so the disk is consulted only on the first call for each URL. WriteScriptFile
 * must run before RenderTo, which writes the stored tag.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Collections;

namespace App.Internal
{
	internal abstract class ScriptFileBase
	{
		private string scriptTag;

		protected abstract string BuildFileContent();

		public void WriteScriptFile(Page page,string url)
		{
		    lock (typeof (ScriptFileBase))
		    {
		        if (cache.Contains(url))
		        {
		            scriptTag = (string) cache[url];
		            return;
		        }

		        bool rewrite = false;

		        string filePath = page.MapPath(url);
		        string header = "//" + typeof (VELTELIX.Web.Control).Assembly.GetName().Version.ToString();
		        if (!File.Exists(filePath))
		        {
		            rewrite = true;
		        }
		        else
		        {
		            // first line of the file is always the version number
		            string firstLine = null;
		            using (StreamReader reader = File.OpenText(filePath))
		                firstLine = reader.ReadLine();

		            // A file written under a different assembly version fails this comparison, so
		            // it is deleted and regenerated with the current header.
		            if (firstLine != header)
		            {
		                File.Delete(filePath);
		                rewrite = true;
		            }
		        }

		        if (rewrite)
		        {
		            StreamWriter fileWriter = File.CreateText(filePath);
		            using (fileWriter)
		            {
		                fileWriter.WriteLine(header);
		                fileWriter.WriteLine(BuildFileContent());
		            }
		        }

		        scriptTag = page.ResolveUrl(url);
		        scriptTag = string.Format("\r\n<script type=\"text/javascript\" src=\"{0}\"></script>", scriptTag);
		        cache[url] = scriptTag;
		    }
		}

		public void RenderTo(HtmlTextWriter writer)
		{
			writer.WriteLine(scriptTag);
		}

		static Hashtable cache = new Hashtable();
	}
}
