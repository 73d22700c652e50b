/*
 * Serves emoticon images through a virtual-URL handler and describes the available emoticons to
 * client script. Named sets registered through RegisterSet map ids to image files, and any set
 * name that is not registered falls back to the built-in set of 60 embedded GIFs. WriteContent
 * reads an id of the form "id,set" from the request path, loads the bytes from a mapped file or
 * from an embedded resource, caches them under the full id, and writes the image. RenderEmoticons
 * emits a flat id/tooltip array into a global eo_emoticons object. The static Sets and ImageCache
 * tables are shared across requests and are locked on every access.
 */
using System;
using System.Collections;

using System.Web;
using System.Web.UI;
using System.IO;

using VELTELIX.Web;

namespace App.Internal{
    internal class EmoticonRegistry : CachedResource
    {
        /// <summary>
        /// Passes the "emi" key to the base class, registers this instance as a URL handler, and
        /// registers the resource URL under the same key.
        /// </summary>
        public EmoticonRegistry():base(ResourceKey)
        {
            // Resources will be provided by VirtualUrlRegistry.
            VirtualUrlRegistry.RegisterHandler(this);	
		
            // Register the resources.
            VirtualUrlRegistry.GetUrl(ResourceKey , string.Empty , "85A074AF-9170-4714-B85A-6FD57ACD8707");
        }

        /// <summary>
        /// Stores the set under its name, with null stored as ".". Registering the same name again
        /// replaces the earlier set. The arrays are kept as given.
        /// </summary>
        public static void RegisterSet(string set, Emoticon[] emoticons)
        {
            if (set != null && set.IndexOf(",") >= 0 && set.IndexOf(".") >= 0)
                throw new ArgumentException("Emoticon set name can not contain ',' or '.'.");

            Hashtable table = new Hashtable();
            // When ids repeat, the last emoticon wins in ItemsById, while Items keeps all of them
            // in order.
            foreach (Emoticon c in emoticons)
            {
                table[c.ID] = c;
            }

            EmoticonSetData entry = new EmoticonSetData();
            entry.ItemsById = table;
            entry.Items = emoticons;

            lock (Sets)
            {
                if (set == null)
                    set = ".";

                Sets[set] = entry;
            }
        }

        /// <summary>
        /// Returns pairs laid out flat: id, tooltip, id, tooltip. For a name with no registered set
        /// it falls back to the default list, [0, "Smile", 1, "Open mouthed", ...], which has 120
        /// entries for 60 tooltips. Callers pass "." rather than null, as RenderEmoticons does.
        /// </summary>
        public static object[] GetEmoticonList(string set)
        {
            EmoticonSetData data;
            lock (Sets)
            {
                data = (EmoticonSetData)Sets[set];
            }
            if (data == null)
            {
                object[] list = new object[DefaultToolTips.Length * 2];
                for (int i = 0; i < DefaultToolTips.Length; i++)
                {
                    list[i * 2] = i;
                    list[i * 2 + 1] = DefaultToolTips[i];
                }
                return list;
            }
            else
            {
                object[] list = new object[data.Items.Length * 2];
                for (int i = 0; i < data.Items.Length; i++)
                {
                    list[i * 2] = data.Items[i].ID;
                    list[i * 2 + 1] = data.Items[i].ToolTip;
                }
                return list;
            }
        }

   

        /// <summary>
        /// Takes everything after "&amp;i=", URL-decodes it, and uses that as the cache key. For
        /// example, "&amp;i=3,mySet" means set "mySet", id "3". "&amp;i=5" uses set ".", and when
        /// nothing is registered under "." the image is the default resource 103005 as a GIF.
        /// </summary>
        protected override void WriteContent(StyleRequest request,  HttpResponse response, object state)
        {
            // generate the data.
            int pos = request.HandlerPath.IndexOf("&i=");
            string id = request.HandlerPath.Substring(pos + 3);
            id = HttpUtility.UrlDecode(id);
            string cacheKey = id;

            string ext = null;
            byte[] data = null;
            lock (ImageCache)
            {
                if (ImageCache.Contains(id))
                {
                    data = (byte[])ImageCache[id];
                }
            }

            if (data == null)
            {
                pos = id.IndexOf(",");
                string set = null;
                // Only a comma after position 0 counts as the separator. Otherwise the whole
                // string is the id and the set is ".".
                if (pos > 0)
                {
                    set = id.Substring(pos + 1);
                    id = id.Substring(0, pos);
                }
                else
                {
                    set = ".";
                }

                EmoticonSetData setData;
                lock (Sets)
                {
                    setData = (EmoticonSetData)Sets[set];
                }


                Stream fileStream = null;
                try
                {
                    if (setData != null)
                    {
                        // Custom set
                        Emoticon emot = (Emoticon)setData.ItemsById[id];
                        string path;
                        // A custom set's emoticon Path is mapped to a server file, and the
                        // lower-cased file extension becomes the image type.
                        path = HttpContext.Current.Request.MapPath(emot.Path);
                        fileStream = File.OpenRead(path);
                        ext = Path.GetExtension(path).ToLower();
                    }
                    else
                    {
                        // Default set.
                        int idn = int.Parse(id);
                        // Default-set ids are indexes offset by ResourceIdBase. For example, "5"
                        // becomes 103005, which ResourceRegistry.FormatId turns into the resource
                        // id to open.
                        idn += ResourceIdBase;
                        id = ResourceRegistry.FormatId(idn);

                        fileStream = ResourceRegistry.Instance.OpenStream(id);

                        ext = ".gif";
                    }

                    // The buffer is sized from the stream length and filled with a single Read
                    // call.
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);
                }
                finally
                {
                    // The finally block closes the stream on both paths, even when the lookup or
                    // the read throws.
                    if (fileStream != null) fileStream.Close();
                }
            }
            lock (ImageCache)
            {
                // Stores the bytes under the full decoded id, including the ",set" part, so the
                // same id in different sets is cached separately. This runs on cache hits as well.
                ImageCache[cacheKey] = data;
            }
            ImageResponseWriter.WriteImage(response, data, ext);
        }

        public override bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// A null set name becomes ".". The output has the form eo_emoticons['name']=[...], and the
        /// eo_emoticons array is created first when it is undefined. wrapInScript adds a
        /// CDATA-guarded script element.
        /// </summary>
        public static void RenderEmoticons(HtmlTextWriter writer, string setName, bool wrapInScript)
        {
            if (setName == null)
                setName = ".";

            object[] list = EmoticonRegistry.GetEmoticonList(setName);
            string rs = ClientScripts.Emitter.SerializeObject(list);
            rs = string.Format("if(typeof(eo_emoticons)=='undefined')eo_emoticons=new Array();eo_emoticons['{0}']={1}", setName, rs);
            if (wrapInScript)
                rs = ("\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\n") + rs + ";" + ("\r\n//]]>\r\n</script>");

            writer.Write(rs);
        }

        private const string ResourceKey = "emi";
        /// <summary>
        /// Added to a default-set index to form its embedded resource id.
        /// </summary>
        internal const int ResourceIdBase = 103000;

        /// <summary>
        /// The index of each entry is its emoticon id in the default set. The list has 60 entries,
        /// and Names follows the same order.
        /// </summary>
        internal static String [] DefaultToolTips = { "Smile", "Open mouthed", "Wink", "Surprised", "Tongue out", "Hot", "Angry", "Confused", "Embarrassed", "Sad", "Crying", "Disappointed", "Angel", "Baring teeth", "Nerd", "Sick", "Party", "Sleepy", "Thinking", "Don't tell anyone", "Secret telling", "Sarcastic", "Eye rolling", "Red heart", "Broken heart", "Devil", "Cat face", "Dog face", "Snail", "Black sheep", "Sleeping half moon", "Star", "Sun", "Rainbow", "Left hug", "Right hug", "Red lips", "Red rose", "Wilted rose", "Clock", "Gift with a bow", "Birthday cake", "Camera", "Light bulb", "Coffee cup", "Telephone receiver", "Mobile phone", "Auto", "Airplane", "Computer", "Money", "Filmstrip", "Note", "Pizza", "Soccer ball", "E-mail", "Boy", "Girl", "Island with a palm tree", "Umbrella"};

        /// <summary>The image names of the default emoticon set (resource "VELTELIX.Web.Images.Editor.Emoticons.{name}.gif",
        /// id ResourceIdBase + index), in the order of <see cref="DefaultToolTips"/>.</summary>
        internal static String [] Names = { "Smile", "OpenMouthed", "Wink", "Surprised", "TongueOut", "Hot", "Angry", "Confused", "Embarrassed", "Sad", "Crying", "Disappointed", "Angel", "BaringTeeth", "Nerd", "Sick", "Party", "Sleepy", "Thinking", "DontTellAnyone", "SecretTelling", "Sarcastic", "EyeRolling", "RedHeart", "BrokenHeart", "Devil", "CatFace", "DogFace", "Snail", "BlackSheep", "SleepingHalfMoon", "Star", "Sun", "Rainbow", "LeftHug", "RightHug", "RedLips", "RedRose", "WiltedRose", "Clock", "GiftWithABow", "BirthdayCake", "Camera", "LightBulb", "CoffeeCup", "TelephoneReceiver", "MobilePhone", "Auto", "Airplane", "Computer", "Money", "Filmstrip", "Note", "Pizza", "SoccerBall", "Email", "Boy", "Girl", "IslandWithAPalmTree", "Umbrella" };

        /// <summary>
        /// Maps a set name, with "." for the unnamed set, to its EmoticonSetData. It is shared by
        /// all requests, so every read and write happens under its lock.
        /// </summary>
        private static Hashtable Sets = new Hashtable();
        /// <summary>
        /// Maps a decoded request id to image bytes. In this class, entries are only added or
        /// overwritten.
        /// </summary>
        private static Hashtable ImageCache = new Hashtable();
        /// <summary>
        /// Items keeps registration order for the client list, and ItemsById serves image lookups
        /// by id.
        /// </summary>
        private class  EmoticonSetData{
            public Emoticon[] Items;
            public Hashtable ItemsById;
        }
    }
}
