using System;
using System.Drawing;
using System.IO;
using System.Text;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;

namespace PdfExample
{
    // Lays out styled contents with AcmRender (ACM layout): styled paragraphs that wrap and flow onto
    // the next page, links, a form field, a page break, padding and a border, and a table.
    internal static class AcmExample
    {
        public static void Run(string dir)
        {
            PdfDocument doc = new PdfDocument();
            AcmRender render = new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f)));

            AcmText title = new AcmText("ACM layout example");
            title.Style.FontSize = 20;
            title.Style.ForegroundColor = Color.DarkBlue;
            AcmParagraph styled = new AcmParagraph(new AcmText("Text can be "), new AcmBold(new AcmText("bold")),
                new AcmText(", "), new AcmItalic(new AcmText("italic")), new AcmText(" or "),
                new AcmBold(new AcmItalic(new AcmText("both"))), new AcmText("."));
            StringBuilder longText = new StringBuilder();
            for (int i = 1; i <= 45; i++) longText.Append("Sentence " + i + " of a long paragraph that wraps at the page width and goes on on the next page. ");

            AcmParagraph boxed = new AcmParagraph(new AcmText("A paragraph with padding and a border."));
            boxed.Style.Padding = new AcmPadding(0.2f);
            boxed.Style.Border = new AcmBorder(0.02f, AcmLineStyle.Solid, Color.SteelBlue);

            AcmTable table = new AcmTable(1.5f, 0f);
            string[,] cells = { { "Name", "Description" }, { "AcmRender", "Lays out ACM contents into the pages of a PdfDocument." }, { "AcmTable", "Rows of cells in columns; the last column takes the rest of the width." } };
            for (int r = 0; r < cells.GetLength(0); r++)
            {
                AcmTableRow row = new AcmTableRow();
                for (int c = 0; c < cells.GetLength(1); c++)
                {
                    AcmContent text = r == 0 ? (AcmContent)new AcmBold(new AcmText(cells[r, c])) : new AcmText(cells[r, c]);
                    AcmTableCell cell = new AcmTableCell(text);
                    cell.Style.Padding = new AcmPadding(0.05f);
                    cell.Style.Border = new AcmBorder(0.01f, AcmLineStyle.Solid, Color.Black);
                    row.Children.Add(cell);
                }
                table.Children.Add(row);
            }

            // A link to a web page, a link to the table, and a text field of the document's form.
            AcmLink web = new AcmLink(new AcmText("example.com"));
            web.TargetUri = "http://www.example.com/";
            AcmLink toTable = new AcmLink(new AcmText("the table"));
            toTable.TargetContent = table;
            AcmTextBox name = new AcmTextBox();
            name.Name = "name";
            name.Text = "Your name";
            AcmParagraph links = new AcmParagraph(new AcmText("Links: "), web, new AcmText(" and "), toTable, new AcmText(" on page 3. Name: "), name);

            render.Render(new AcmParagraph(title), styled, links, new AcmParagraph(new AcmText(longText.ToString())),
                new AcmPageBreak(), new AcmParagraph(new AcmText("This page starts after a page break.")), boxed, table);
            string file = Path.Combine(dir, "acm.pdf");
            doc.Save(file);
            Console.WriteLine("Saved {0} with {1} pages (ACM layout)", file, doc.Pages.Count);
        }
    }
}
