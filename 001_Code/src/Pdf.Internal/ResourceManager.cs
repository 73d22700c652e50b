/*
 * Gives PDF resource objects names within one resource dictionary so that content streams can
 * refer to them. Static tables pair each ProcessStatus value with a category key such as Font or
 * XObject. LoadNames reads the existing categories into per-type maps from object to name.
 * GetOrAddResourceName and AddResource then extend both the dictionary and those maps. Lookups
 * fall back to a parent manager until Initialize runs; Initialize gives this manager its own copy
 * of the inherited resources, resets the procedure set list and detaches it from the parent.
 */
using System;
using System.Collections.Generic;

namespace Pdf.Internal
{
	internal class ResourceManager
	{
		/// <summary>
		/// Builds the two-way tables once; typesByName lets LoadNames tell which dictionary keys
		/// are resource categories.
		/// </summary>
		static ResourceManager()
		{
			namesByType=new Dictionary<ProcessStatus, string>();
			typesByName=new Dictionary<string, ProcessStatus>();

			ProcessStatus[] types=new ProcessStatus[]{
				ProcessStatus.ColorSpace,
				ProcessStatus.Idle,
				ProcessStatus.Blocked,
				ProcessStatus.Pattern,
				ProcessStatus.Completed,
				ProcessStatus.Stopped,
				ProcessStatus.XObject,
				ProcessStatus.Cancelled,
				};

			for (int i=0;i<types.Length;i++)
			{
				ProcessStatus type=types[i];
				string name=GetCategoryName(type);
				namesByType[type]=name;
				typesByName[name]=type;
			}
		}
		private ResourceManager parent;
		private PdfDictionary owner;
		private static Dictionary<ProcessStatus, string> namesByType;
		private static Dictionary<string, ProcessStatus> typesByName;
		/// <summary>
		/// For each category, the reverse of the resource dictionary: each resolved object mapped
		/// to the name it is stored under.
		/// </summary>
		private Dictionary<ProcessStatus, Dictionary<PdfObject2, string>> nameMaps=new Dictionary<ProcessStatus, Dictionary<PdfObject2, string>>();
		private PdfDictionary resources;
		/// <summary>
		/// Bit set of the procedure sets already in procSets, so that each one is listed only once.
		/// </summary>
		private WidgetFlags procSetFlags;
		private PdfArray procSets;
		private PdfDictionary initialResources;	// the resources before the first build added to them

		public ResourceManager(ResourceManager parent, PdfDictionary owner, string key)
		{
			this.parent=parent;
			this.owner=owner;
			// Null when the owner has no such entry; EffectiveResources then falls back to the
			// parent.
			this.resources=owner.GetDictionary<PdfDictionary>(key, false);
		}
		public ResourceManager(ResourceManager parent, PdfDictionary owner):this(parent, owner, "Resources")
		{
		}

		/// <summary>
		/// Wraps an existing resource dictionary directly and indexes its names at once; no parent
		/// or owner is set.
		/// </summary>
		public ResourceManager(PdfDictionary resources)
		{
			this.resources=resources;
			this.LoadNames();
		}

		/// <summary>
		/// Returns this manager's own resources first, otherwise the nearest ancestor's, or null
		/// when no manager in the chain has any.
		/// </summary>
		private PdfDictionary EffectiveResources
		{
			get
			{
				if(this.resources!=null) return this.resources;
				if(this.parent!=null) return this.parent.EffectiveResources;
				return null;
			}
		}

		public void Initialize(PdfDictionary entries)
		{
			this.nameMaps=new Dictionary<ProcessStatus, Dictionary<PdfObject2, string>>();
			// A manager without its own dictionary deep-copies the inherited one and detaches it,
			// so additions never reach the parent. With nothing inherited, it starts from an empty
			// dictionary. Either way the result is stored on the owner.
			if(this.resources==null)
			{
				PdfDictionary pdfDictionary=this.EffectiveResources;
				if(pdfDictionary!=null)
				{
					this.resources=(PdfDictionary)pdfDictionary.DeepCopy();
					this.resources.SetOwner(null);	// reset parent
				}
				else
				{
					this.resources=new PdfDictionary();
				}
				this.owner["Resources"] = this.resources;
			}
			if(entries!=null) this.resources.CopyEntriesFrom(entries);
			// each build (each save) starts from those resources again, so what an earlier save added is not kept
			if(this.initialResources==null) this.initialResources=(PdfDictionary)this.resources.DeepCopy();
			else this.resources.CopyEntriesFrom((PdfDictionary)this.initialResources.DeepCopy());
			// The name maps were cleared above, so they are rebuilt from the restored resources;
			// after this the parent is no longer consulted.
			this.LoadNames();
			this.parent=null;
			this.procSets=new PdfArray();
			this.procSetFlags=WidgetFlags.None;

			// Every build starts with the PDF and Text procedure sets already listed.
			this.AddProcSet(WidgetFlags.Required);
			this.AddProcSet(WidgetFlags.ReadOnly);
		}
		private void LoadNames()
		{
			// search for indirect child
			string[] keys = this.resources.GetKeys();
			for(int i=0;i<keys.Length;i++)
			{
				string key=keys[i];
				ProcessStatus type;
				// Keys that are not category names are skipped. A category that is not a
				// dictionary, such as the ProcSet array, adds nothing.
				if(!typesByName.TryGetValue(key, out type)) continue;

				Dictionary<PdfObject2, string> names=this.GetNameMap(type);

				PdfDictionary category = this.resources[key].Resolved as PdfDictionary;
				if(category!=null)
				{
					string[] names2=category.GetKeys();
					for(int j=0;j<names2.Length;j++)
					{
						string name = names2[j];
						PdfObject2 obj = category[name].Resolved;
						if(obj == null) continue;
						// If two names resolve to the same object, the later key wins.
						names[obj]=name;
					}
				}
			}
		}

		public void AddProcSet(WidgetFlags flag)
		{
			// Example: after Initialize, AddProcSet(Focused) adds ImageI once, and a second call
			// does nothing. The combined Required|ReadOnly flag only sets bits and never adds a
			// name.
			if((this.procSetFlags & flag)==0)
			{
				this.procSetFlags|=flag;
				string name=null;
                switch (flag)
                {
                    case WidgetFlags.Required:
                        name = "PDF";
                        break;
                    case WidgetFlags.ReadOnly:
                        name = "Text";
                        break;
                    case WidgetFlags.Focused:
                        name = "ImageI";
                        break;
                    case WidgetFlags.Hidden:
                        name = "ImageB";
                        break;
                    case WidgetFlags.Disabled:
                        name = "ImageC";
                        break;
                    case WidgetFlags.Required | WidgetFlags.ReadOnly:
                        break;
                }

                if (name != null) this.procSets.Add(new PdfName(name));
			}
		}

		public void CommitProcSets()
		{
			// Stores the collected list under ProcSet, replacing whatever entry was there before.
			this.resources["ProcSet"]=this.procSets;
		}

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public PdfDictionary this[ProcessStatus type]
        {
            get
            {
                // Uses the effective dictionary, so before Initialize this can return a parent's
                // category.
                PdfDictionary dictionary=this.EffectiveResources;
                if(dictionary==null) return null;

                string name=GetCategoryName(type);
                dictionary=dictionary.GetDictionary<PdfDictionary>(name, false);
                return dictionary;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public PdfObject2 this[ProcessStatus type, string name]
        {
            get
            {
                // Searches this manager's own category first and then walks up the parent chain. A
                // name whose entry resolves to null falls through to the parent.
                if(this.resources!=null)
                {
                    // get collection
                    string category=ResourceManager.GetCategoryName(type);
                    PdfDictionary pdfDictionary=this.resources.GetDictionary<PdfDictionary>(category, false);
					if(pdfDictionary != null)
					{
						PdfObject2 pdfObj = pdfDictionary[name].Resolved;
						if(pdfObj != null) return pdfObj;
					}
                }

                if(this.parent!=null)
                {
                    return this.parent[type, name];
                }

                return null;
            }
        }

		private static string GetCategoryName(ProcessStatus type)
		{
			switch(type)
			{
				case ProcessStatus.ColorSpace:
					return "ColorSpace";
				case ProcessStatus.Idle:
					return "ExtGState";
				case ProcessStatus.Blocked:
					return "Font";
				case ProcessStatus.Pattern:
					return "Pattern";
				case ProcessStatus.Completed:
					return "Properties";
				case ProcessStatus.Stopped:
					return "Shading";
				case ProcessStatus.XObject:
					return "XObject";
				case ProcessStatus.Cancelled:
					return "ProcSet";
				default:
					// Any value outside the eight types listed in the static constructor is
					// rejected.
					throw new ArgumentException();
			}
		}

		private static string GetNamePrefix(ProcessStatus type)
		{
			string prefix=null;
			switch(type)
			{
				case ProcessStatus.ColorSpace:
					prefix="CS";
					break;
				case ProcessStatus.Idle:
					prefix="EGS";
					break;
				case ProcessStatus.Blocked:
					prefix="F";
					break;
				case ProcessStatus.Pattern:
					prefix="PT";
					break;
				case ProcessStatus.Completed:
					prefix="PR";
					break;
				case ProcessStatus.Stopped:
					prefix="SH";
					break;
				case ProcessStatus.XObject:
					prefix="XOBJ";
					break;
            }
			// Null for any type without a prefix, including Cancelled.
			return prefix;
		}

		private Dictionary<PdfObject2, string> GetNameMap(ProcessStatus type)
		{
			Dictionary<PdfObject2, string> map=null;
			if(!this.nameMaps.TryGetValue(type, out map))
			{
				map=new Dictionary<PdfObject2, string>();
				this.nameMaps[type]=map;
			}
			return map;
		}

        /// <summary>
        /// 在此实例所拥有的指定资源中添加一个资源项。
        /// </summary>
		public void AddResource(ProcessStatus type, string name, PdfObject2 obj)
        {
			// Stores the object under a name chosen by the caller. Unlike GetOrAddResourceName, it
			// throws when the name is already taken and does not reuse an existing name for the
			// object.
			string category=ResourceManager.GetCategoryName(type);

			PdfDictionary dictionary=this[type];
			if(dictionary==null)
			{
				dictionary=new PdfDictionary();
				this.resources[category]=dictionary;
			}

			if(dictionary.HasKey(name)) throw new Exception("Name already exist");

			
			Dictionary<PdfObject2, string> map=this.GetNameMap(type);
			dictionary[name] = new PdfReference(obj);
            map[obj] = name;
		}

		public string GetOrAddResourceName(ProcessStatus type, PdfObject2 obj)
        {
            string result;
            Dictionary<PdfObject2, string> map = this.GetNameMap(type);
            // An object that is already mapped keeps its name. Otherwise the loop tries the prefix
            // plus 0, 1, 2 and so on, and takes the first unused key. Example: with XOBJ0 and
            // XOBJ1 taken, a new XObject is stored as XOBJ2.
            if (!map.TryGetValue(obj, out result))
            {
                string category = GetCategoryName(type);
                PdfDictionary dictionary = this[type];
                if (dictionary == null)
                {
                    dictionary = new PdfDictionary();
                    resources[category] = dictionary;
                }
                string prefix = ResourceManager.GetNamePrefix(type);
                for (int i = 0; ; i++)
                {
                    result = string.Format("{0}{1}", prefix, i);
                    if (dictionary.HasKey(result)) continue;

                    dictionary[result] = new PdfReference(obj);
                    map[obj] = result;
                    return result;
                }
            }
            return result;
        }
	}
}
