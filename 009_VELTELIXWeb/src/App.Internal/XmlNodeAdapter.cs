/*
 * Adapts two tree sources to the IPart and IPartSource pair: an XmlElement and its child elements,
 * and ASP.NET IHierarchicalEnumerable and IHierarchyData data. A source enumerates raw items and
 * wraps each with GetPart, and a part exposes its Value, reports through IsDefault whether it has
 * children and returns their source from GetChildren.
 */
using System.Xml;
using System.Collections;
using System.Web.UI;

namespace App.Internal
{
	internal class XmlNodeAdapter : IPartSource, System.Collections.IEnumerable, IPart
	{
		private XmlElement xml_;
		private ArrayList children_;

		public XmlNodeAdapter(XmlElement xml)
		{
			xml_ = xml;
			ArrayList list = new ArrayList();

			// Only element children are kept, so text, comment and whitespace nodes are skipped
			// and IsDefault is true only when at least one child element exists.
			foreach(System.Xml.XmlNode node in xml_.ChildNodes)
			{
				if ( node is XmlElement )
				{
					list.Add( node );
				}

			}
			children_ = list;
		}

		public IPart GetPart(object item)
		{
			// The cast holds for items from this adapter's own enumeration, which contains only
			// elements.
			return new XmlNodeAdapter((XmlElement)item);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return children_.GetEnumerator();
		}

		public object Value
		{
			get { return xml_; }
		}

		public bool IsDefault
		{
			get { return children_.Count > 0; }
		}

		public IPartSource GetChildren()
		{
			// The node serves as its own child source because it already enumerates its child
			// elements.
			return this;
		}
	}

	internal class HierarchicalEnumerableAdapter : IPartSource, System.Collections.IEnumerable
	{
		private System.Web.UI.IHierarchicalEnumerable enumerable_;

		public HierarchicalEnumerableAdapter(System.Web.UI.IHierarchicalEnumerable enumerable)
		{
			enumerable_ = enumerable;
		}

		public IPart GetPart(object item)
		{
			return new HierarchyDataAdapter( enumerable_.GetHierarchyData(item) );
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return enumerable_.GetEnumerator();
		}
	}

	internal class HierarchyDataAdapter : IPart
	{
		private System.Web.UI.IHierarchyData hierarchyData_;

		public HierarchyDataAdapter(System.Web.UI.IHierarchyData hierarchyData)
		{
			hierarchyData_ = hierarchyData;
		}

		public object Value
		{
			get { return hierarchyData_.Item; }
		}

		public bool IsDefault
		{
			get { return hierarchyData_.HasChildren; }
		}

		public IPartSource GetChildren()
		{
			// Each call wraps a fresh adapter around the children that GetChildren returns.
			return new HierarchicalEnumerableAdapter( hierarchyData_.GetChildren() );
		}

	}
}
