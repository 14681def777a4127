/*
 * Formatting helpers on top of iTextSharp that add styled paragraphs to a Document and bordered
 * cells to a PdfPTable. Each paragraph method loads the ML.TTF font from the application's base
 * directory and builds a black Font of fixed size and weight. It then sets indents and spacing and
 * adds one Paragraph; the methods differ only in size, weight, alignment and spacing.
 * AddColumnHeaderCell and AddCellText both build their cell through GenerateColumnHeaderCell,
 * apply spans, and add it, so cells fill the table's current row left to right. CreatPdfTable
 * makes the table they fill, and PdfTableAddSeparate appends a coloured band row.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;

namespace RenveLix.Tools
{
    /// <summary>
    /// PDF相关的帮助方法
    /// </summary>
    public static class PdfHelper
    {
        /// <summary>
        /// 添加段落的卡片名称
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public static void AddParagraphName(this Document document, string name)
        {
            // The font file is loaded again on every call with IDENTITY_H, the Unicode horizontal
            // encoding, and with embedding set to false. A missing ML.TTF makes the call throw
            // before anything is added.
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var fontForName = new iTextSharp.text.Font(baseFontForName, 15, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(name, fontForName);
            // Indents are points in from both margins; the smaller text helpers use the same 15,
            // so their text lines up under the card name.
            paragraphName.IndentationLeft = 15;
            paragraphName.IndentationRight = 15;
            paragraphName.SpacingBefore = 15;
            paragraphName.SpacingAfter = 5;
            document.Add(paragraphName);
        }
        /// <summary>
        /// 添加小标题
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public static void AddSmallHearText(this Document document, string name)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var fontForName = new iTextSharp.text.Font(baseFontForName, 12, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(name, fontForName);
            paragraphName.IndentationLeft = 15;
            paragraphName.IndentationRight = 15;
            paragraphName.SpacingBefore = 5;
            paragraphName.SpacingAfter = 5;
            document.Add(paragraphName);
        }
        /// <summary>
        /// 添加一行文本
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public static void AddOneText(this Document document, string Txt)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            // 12-point regular weight is the body style; the centred and right-aligned variants
            // below repeat it and change only Alignment.
            var fontForName = new iTextSharp.text.Font(baseFontForName, 12, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(Txt, fontForName);
            paragraphName.IndentationLeft = 15;
            paragraphName.IndentationRight = 15;
            paragraphName.SpacingBefore = 5;
            paragraphName.SpacingAfter = 5;
            document.Add(paragraphName);
        }

        /// <summary>
        /// 添加一行的文本(居中)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="Txt"></param>
        public static void AddOneTextCenter(this Document document, string Txt)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var fontForName = new iTextSharp.text.Font(baseFontForName, 12, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(Txt, fontForName);
            paragraphName.IndentationLeft = 15;
            paragraphName.IndentationRight = 15;
            paragraphName.SpacingBefore = 5;
            paragraphName.SpacingAfter = 5;
            // The 15-point indents still apply, so the text is centred within the indented width
            // rather than the full margin width.
            paragraphName.Alignment = Element.ALIGN_CENTER;
            document.Add(paragraphName);
        }

        /// <summary>
        /// 添加一行的文本(右四角)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="Txt"></param>
        public static void AddOneTextRight(this Document document, string Txt)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var fontForName = new iTextSharp.text.Font(baseFontForName, 12, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(Txt, fontForName);
            paragraphName.IndentationLeft = 15;
            paragraphName.IndentationRight = 15;
            paragraphName.SpacingBefore = 5;
            paragraphName.SpacingAfter = 5;
            // Lines end at the right indent, 15 points in from the margin, not at the margin
            // itself.
            paragraphName.Alignment = Element.ALIGN_RIGHT;
            document.Add(paragraphName);
        }

        /// <summary>
        /// 添加页面级别的文本
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public static void AddOnePageText(this Document document, string name)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var fontForName = new iTextSharp.text.Font(baseFontForName, 18, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            var paragraphName = new Paragraph(name, fontForName);
            // 1 is the value of Element.ALIGN_CENTER, so the title is centred between the 25-point
            // indents.
            paragraphName.Alignment = 1;
            paragraphName.IndentationLeft = 25;
            paragraphName.IndentationRight = 25;
            // The 50 points before is the largest gap of any helper here, setting page-level text
            // well apart from what precedes it.
            paragraphName.SpacingBefore = 50;
            paragraphName.SpacingAfter = 5;
            document.Add(paragraphName);
        }
        /// <summary>
        /// 添加一个表头
        /// </summary>
        /// <param name="table"></param>
        /// <param name="header"></param>
        /// <param name="colspan"></param>
        /// <param name="rowspan"></param>
        /// <param name="needLeftBorder"></param>
        /// <param name="needRightBorder"></param>
        public static void AddColumnHeaderCell(this PdfPTable table, string header, int colspan = 1, int rowspan = 1, bool needLeftBorder = true, bool needRightBorder = true)
        {
            // Header cells use 10.5-point bold from the same font file; AddCellText uses the same
            // size in regular weight, so header and body rows share a line height.
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var baseFontForBody = new iTextSharp.text.Font(baseFontForName, 10.5f, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            var headerCell = GenerateColumnHeaderCell(header, baseFontForBody, needLeftBorder, needRightBorder);
            // The fill colour, given as RGB 255, 204, 0, marks header cells; cells from
            // AddCellText get no background.
            headerCell.BackgroundColor = new BaseColor(255, 204, 0);
            headerCell.HorizontalAlignment = 1;
            // Spans are set only above 1, so 1, zero or negative values leave the cell's own span.
            // A colspan of 3 makes this one cell take three slots of the current row.
            if (colspan > 1)
            {
                headerCell.Colspan = colspan;
            }
            if (rowspan > 1)
            {
                headerCell.Rowspan = rowspan;
            }
            // The cell takes the next free slot of the current row; the table starts a new row
            // once NumberOfColumns slots are filled.
            table.AddCell(headerCell);
        }
        /// <summary>
        /// 添加单元格文本内容
        /// </summary>
        /// <param name="table"></param>
        /// <param name="value"></param>
        /// <param name="colspan"></param>
        /// <param name="rowspan"></param>
        /// <param name="needLeftBorder"></param>
        /// <param name="needRightBorder"></param>
        public static void AddCellText(this PdfPTable table, string value, int colspan = 1, int rowspan = 1, bool needLeftBorder = true, bool needRightBorder = true)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            var baseFontForBody = new iTextSharp.text.Font(baseFontForName, 10.5f, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
            var headerCell = GenerateColumnHeaderCell(value, baseFontForBody, needLeftBorder, needRightBorder);
            if (colspan > 1)
            {
                headerCell.Colspan = colspan;
            }
            if (rowspan > 1)
            {

                headerCell.Rowspan = rowspan;
            }
            table.AddCell(headerCell);
        }
        /// <summary>
        /// 生成PdfPCell 单元格
        /// </summary>
        /// <param name="value"></param>
        /// <param name="baseFont"></param>
        /// <param name="needLeftBorder"></param>
        /// <param name="needRightBorder"></param>
        /// <returns></returns>
        public static PdfPCell GenerateColumnHeaderCell(string header, iTextSharp.text.Font font, bool needLeftBorder = true, bool needRightBorder = false)
        {
            // This method's default for needRightBorder is false, unlike the true default in
            // AddColumnHeaderCell and AddCellText, which always pass both flags explicitly.
            var result = new PdfPCell();
            var borderWidth = 0.5f;
            // Top and bottom borders are always 0.5 points; the flags only control the sides.
            // Passing false for the right side of one cell and the left of its neighbour removes
            // the line between them.
            result.BorderWidthBottom = borderWidth;
            if (needLeftBorder)
            {
                result.BorderWidthLeft = borderWidth;
            }
            else
            {
                result.BorderWidthLeft = 0;
            }
            result.BorderWidthTop = borderWidth;
            if (needRightBorder)
            {
                result.BorderWidthRight = borderWidth;
            }
            else
            {
                result.BorderWidthRight = 0;
            }
            result.HorizontalAlignment = Element.ALIGN_CENTER;
            result.VerticalAlignment = Element.ALIGN_CENTER;
            result.PaddingBottom = 4;
            result.Phrase = new Phrase(header, font);

            return result;
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        /// <param name="widths"></param>
        /// <param name="element"></param>
        /// <param name="widthPercentage"></param>
        /// <param name="headerRows"></param>
        /// <returns></returns>
        public static PdfPTable CreatPdfTable(float[] widths, int element, float widthPercentage = 100, int headerRows = 1)
        {
            // The column count is widths.Length and the values are relative. For example, {1, 2,
            // 1} at 100 percent gives columns of 25, 50 and 25 percent of the width between the
            // margins.
            var table = new PdfPTable(widths);
            table.WidthPercentage = widthPercentage;
            table.HorizontalAlignment = element;
            // The first headerRows rows are repeated at the top of each page the table runs onto,
            // so they must be the first cells added.
            table.HeaderRows = headerRows;
            return table;
        }

        /// <summary>
        /// 在Table中添加分割线
        /// </summary>
        /// <param name="pdfPTable"></param>
        public static void PdfTableAddSeparate(this PdfPTable pdfPTable, BaseColor baseColor)
        {
            var baseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            // Adds exactly one cell per column, so on a table whose current row is empty it fills
            // one whole row. Called mid-row, its cells would finish that row and continue into the
            // next.
            for (int i = 0; i < pdfPTable.NumberOfColumns; i++)
            {
                PdfPCell cell = new PdfPCell();
                var borderWidth = 0.5f;
                cell.BorderWidthBottom = borderWidth;
                // Only the outermost cells get side borders, so the row shows as one outlined
                // band. For three columns, cell 0 has left, top and bottom borders, cell 1 has top
                // and bottom, and cell 2 has right, top and bottom.
                if (i == 0)
                {
                    cell.BorderWidthLeft = borderWidth;
                }
                else
                {
                    cell.BorderWidthLeft = 0;
                }
                cell.BorderWidthTop = borderWidth;
                if (i == pdfPTable.NumberOfColumns - 1)
                {
                    cell.BorderWidthRight = borderWidth;
                }
                else
                {
                    cell.BorderWidthRight = 0;
                }
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.VerticalAlignment = Element.ALIGN_CENTER;
                cell.PaddingBottom = 4;

                cell.BackgroundColor = baseColor;
                // The single space gives each cell one line of 10.5-point text, which sets the
                // band's height.
                cell.Phrase = new Phrase(" ", new iTextSharp.text.Font(baseFontForName, 10.5f, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0)));
                pdfPTable.AddCell(cell);
            }
        }
    }
}
