/*
 * Reads from a binary stream the EMF rectangle for each PDF page, together with groups of keyed
 * rectangles split by page row. ReadIndex is the only way to build an instance, and it fills the
 * groups dictionary with lists while reading. GetGroups later swaps each list for an array on
 * first lookup, so a value may be either type. GetRectangles joins all of a key's rectangles
 * across rows, in row order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.IO;

namespace Pdf.Internal
{
    /// <summary>
    /// Contains mapping from pdf page to EMF pages.
    /// </summary>
    internal class RectangleIndex
    {
        private RectangleIndex()
        {
        }

        public static RectangleIndex ReadIndex(BinaryReader reader)
        {
            RectangleIndex index = new RectangleIndex();
            // The stream holds an Int32 count, then for each row a rectangle followed by (key,
            // rectangle) entries, each preceded by a true boolean and ended by a false one. With
            // count 0 the loop never runs, maxHeight stays 0, and the fix-up below never indexes
            // the empty array.
            int count = reader.ReadInt32();
            index.rectangles = new Rectangle[count];
            int maxHeight = 0;
            for (int row = 0; row < count; row++)
            {
                index.rectangles[row] = HtmlBox.ReadRectangle(reader);
                bool isLast = (row == (count - 1));
                while (reader.ReadBoolean())
                {
                    int key = reader.ReadInt32();
                    Rectangle rect = HtmlBox.ReadRectangle(reader);
                    // Only keyed rectangles from rows before the last one set the height used for
                    // the last page; for example, heights 700 and 720 in earlier rows make the
                    // last rectangle 720 high.
                    if (!isLast && rect.Height > maxHeight) maxHeight = rect.Height;
                    object value = null;
                    List<RectangleGroup> list = null;
                    // While reading, each stored value is still a list, because only GetGroups
                    // stores arrays.
                    if (index.groups.TryGetValue(key, out value)) list = value as List<RectangleGroup>;
                    else
                    {
                        list = new List<RectangleGroup>();
                        index.groups[key] = list;
                    }
                    RectangleGroup group = null;
                    // Rows are read in increasing order, so a match can only be the last group in
                    // the list; a key seen again in a later row starts a new group.
                    foreach (RectangleGroup item in list)
                    {
                        if (item.Row == row)
                        {
                            group = item;
                            break;
                        }
                    }
                    if (group == null)
                    {
                        group = new RectangleGroup(key, row);
                        list.Add(group);
                    }
                    group.AddRectangle(rect);
                }
            }

            //  last rect has an indefinite height, set it following other pages.
            if (maxHeight > 0) index.rectangles[count - 1].Height = maxHeight;
            return index;
        }


        //////////////////////////////////////////////
        //      PAGE INFORMATION
        //////////////////////////////////////////////

        private Dictionary<int, object> groups = new Dictionary<int, object>();
        /// <summary>
        /// Mapping from PDF page index to region on EMF image.
        /// </summary>
        public Rectangle[] Rectangles { get { return rectangles; } }
        private Rectangle[] rectangles;

        /// <summary>
        /// Concatenates the rectangles of each row group for the key, in row order and then in the
        /// order they were read. An unknown key returns an empty array, and each call builds a new
        /// array.
        /// </summary>
        public Rectangle[] GetRectangles(int key)
        {
            RectangleGroup[] groupArray = GetGroups(key);
            List<Rectangle> result = new List<Rectangle>();
            foreach (RectangleGroup group in groupArray)
            {
                Rectangle[] rects = group.Rectangles;
                foreach (Rectangle rect in rects)
                {
                    Rectangle copy = rect;
                    result.Add(copy);
                }
            }
            return result.ToArray();
        }
        private RectangleGroup[] GetGroups(int key)
        {
            object value;
            // The first lookup of a key turns its list into an array and stores the array back, so
            // later calls skip the conversion; a key that was never read returns the shared empty
            // array.
            if (groups.TryGetValue(key, out value))
            {
                RectangleGroup[] array = value as RectangleGroup[];
                if (array != null) return array;
                List<RectangleGroup> list = value as List<RectangleGroup>;
                array = list.ToArray();
                groups[key] = array;
                return array;
            }
            else return ArrayCache<RectangleGroup>.Empty;
        }

        /// <summary>
        /// Collects the rectangles read for one key within one row.
        /// </summary>
        private class RectangleGroup
        {
            public RectangleGroup(int key, int row)
            {
                Key = key;
                Row = row;
            }

            public void AddRectangle(Rectangle rect)
            {
                rectangleList.Add(rect);
            }
            public int Key { [DebuggerNonUserCode] get; [DebuggerNonUserCode]private set; }
            public int Row { [DebuggerNonUserCode] get; [DebuggerNonUserCode]private set; }

            public Rectangle[] Rectangles
            {
                get
                {
                    // The array is built on first read and kept, so it reflects only rectangles
                    // added before then.
                    if (rectangleArray == null) rectangleArray = rectangleList.ToArray();
                    return rectangleArray;
                }
            }
            private List<Rectangle> rectangleList = new List<Rectangle>();
            private Rectangle[] rectangleArray;
        }
    }
}
