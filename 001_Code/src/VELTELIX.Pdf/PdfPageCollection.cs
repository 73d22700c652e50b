/*
 * Loads the pages of a PDF page tree into a flat list and writes that list back as the root's Kids
 * and Count. Loading walks "Pages" nodes depth first and keeps document order. Each level wraps
 * the parent's ResourceManager with its own node, and a visited list keeps any node from being
 * entered twice. A second map from indirect object keys to pages is kept current by the insert and
 * remove hooks and is rebuilt by RebuildIndex.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Base;

using Pdf.Internal;

namespace VELTELIX.Pdf {
	//包含的页面列表。
	public partial class PdfPageCollection : BaseObjectCollection<PdfPage>, ITreeNode {
		private PdfDictionary pagesDictionary;
		/// <summary>
		/// Field initializers run before the base constructor, so this map already exists when
		/// pages are added during loading.
		/// </summary>
		private Dictionary<PdfObjectKey, PdfPage> pagesByKey = new Dictionary<PdfObjectKey, PdfPage>();

		internal PdfPageCollection(FormDocument document, PdfDictionary pages)
			: base(document) {
			this.pagesDictionary = pages;
			this.LoadPages(pages, null);
		}

		private void LoadPages(PdfDictionary node, ResourceManager resources) {
			List<PdfDictionary> visited = new List<PdfDictionary>();
			// The root is marked visited first, so a kid that refers back to it is skipped.
			visited.Add(node);
			this.LoadPages(node, resources, visited);
		}

		private static bool ContainsNode(List<PdfDictionary> nodes, PdfDictionary node) {
			for(int i = 0; i < nodes.Count; i++) {
				// Identity, not equality, decides a repeat.
				if(object.ReferenceEquals(nodes[i], node))
					return true;
			}
			return false;
		}

		private void LoadPages(PdfDictionary node, ResourceManager resources, List<PdfDictionary> visited) {
			resources = new ResourceManager(resources, node);
			PdfArray kids = node.GetDictionary<PdfArray>("Kids", true);
			foreach(PdfObject2 kid in kids) {
				PdfDictionary kidSource = kid.Resolved as PdfDictionary;
				if(kidSource == null)
					continue;

				if(kidSource.TypeName == "Pages") {
					if(ContainsNode(visited, kidSource))
						continue;
					visited.Add(kidSource);
					this.LoadPages(kidSource, resources, visited);
				}
				else
					this.AddPage(kidSource, resources);
			}
		}

		private void AddPage(PdfDictionary pageSource, ResourceManager resources) {
			// Kids of any other type are dropped.
			if(pageSource.TypeName == "Page")
				this.Add(new PdfPage(pageSource, resources));
		}

		//增加一个页面。
		public PdfPage Add() {
			PdfPage page = new PdfPage();
			this.Add(page);
			return page;
		}

		//保存当前集合中的页面（页数量发生变化时需要调用）
		internal void SyncKids(bool updatePages) {
			// All pages, however deeply nested when loaded, become direct kids of the root, in
			// collection order.
			PdfArray kids = new PdfArray();
			for(int i = 0; i < this.Count; i++) {
				PdfPage page = this[i];
				if(updatePages) {
					page.GetDictionary()["Parent"] = new PdfReference(this.pagesDictionary);
					page.BuildContent();
				}
				kids.Add(new PdfReference(page.GetDictionary()));
			}
			this.pagesDictionary["Kids"] = kids;
			this.pagesDictionary["Count"] = new PdfNumber(this.Count);
		}

		protected override void OnItemInserted(object item) {
			PdfPage page = (PdfPage)item;
			if(page.GetDictionary().IndirectObject != null)
				this.pagesByKey[page.GetDictionary().IndirectObject] = page;
			base.OnItemInserted(page);
		}

		protected override void OnItemRemoving(object item) {
			PdfPage page = (PdfPage)item;
			base.OnItemRemoving(page);
			if(page.GetDictionary().IndirectObject != null)
				this.pagesByKey.Remove(page.GetDictionary().IndirectObject);
		}

		internal void RebuildIndex() {
			this.pagesByKey.Clear();
			foreach(PdfPage page in this) {
				if(page.GetDictionary().IndirectObject != null)
					this.pagesByKey[page.GetDictionary().IndirectObject] = page;
			}
		}

		internal PdfPage FindPage(PdfObjectKey key) {
			PdfPage page = null;
			// A null key or an unindexed key gives null. Pages without an indirect object are
			// never indexed.
			if(key != null && this.pagesByKey.TryGetValue(key, out page))
				return page;
			return null;
		}
	}
}
