/*
 * Builds landscape A4 PDF files with a page-number footer. The PdfBase constructor opens a
 * FileStream at the given path, ties a PdfWriter and a MyPdfPageEventHelper to a new Document, and
 * opens it. Its Add methods then place content, mostly by forwarding to PdfHelper, and ExportPDF
 * closes the document to finish the file. Calls must therefore go construct, add, then ExportPDF,
 * with nothing added after. The writer calls OnEndPage as each page ends, and the helper draws a
 * one-cell table with the current page number below the content.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;

namespace RenveLix.Tools
{
    public class MyPdfPageEventHelper: PdfPageEventHelper
    {
        private BaseFont BaseFontForName;
        private iTextSharp.text.Font BaseFontForBody;

        PdfPTable Footer;
       

        public MyPdfPageEventHelper()
        {
            BaseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            BaseFontForBody = new iTextSharp.text.Font(BaseFontForName, 12, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(0, 0, 0));
        }

        /// <summary>
        /// 生成页脚
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public PdfPTable GenerateFooter(PdfWriter writer)
        {
            // One column and one cell; writer.PageNumber is read when called, which in OnEndPage
            // is the page being finished.
            var footer = new PdfPTable(1);
            AddFooterCell(footer, writer.PageNumber.ToString(), BaseFontForBody);
            return footer;
        }

        /// <summary>
        /// 添加页脚单元格
        /// </summary>
        /// <param name="foot"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        private void AddFooterCell(PdfPTable foot, string text, iTextSharp.text.Font font)
        {
            var cell = new PdfPCell();
            // Only a 2-point top border is drawn, giving a rule above the centred page number.
            cell.BorderWidthTop = 2;
            cell.BorderWidthRight = 0;
            cell.BorderWidthBottom = 0;
            cell.BorderWidthLeft = 0;
            cell.Phrase = new Phrase(text, font);
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            foot.AddCell(cell);
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            
            base.OnEndPage(writer, document);
            Footer = GenerateFooter(writer);
            // WriteSelectedRows needs an absolute TotalWidth. Landscape A4 is 842 points wide, so
            // the footer is 822 wide and, starting at x = 10, leaves 10 points on each side.
            Footer.TotalWidth = document.PageSize.Width - 20;
            // Rows 0 to -1 means all rows. The y value is the table's top edge: GetBottom(20) on
            // the page rectangle is 20 points above the bottom edge. The table is drawn straight
            // onto DirectContent, outside the document's text flow.
            Footer.WriteSelectedRows(0, -1, 10, document.PageSize.GetBottom(20), writer.DirectContent);

        }
    }



    /// <summary>
    /// 一个完整的Pdf基类
    /// </summary>
    public class PdfBase
    {
        private BaseFont BaseFontForName;
        private iTextSharp.text.Font BaseFontForBody;
        private MyPdfPageEventHelper myPdfPageEventHelper;
        private Document document;

        public Document Document
        {
            get { return document; }
            private set { document = value; }
        }
        public PdfWriter pdfWriter;
        /// <summary>
        /// 传入路径参数
        /// </summary>
        /// <param name="path"></param>
        public PdfBase(string path)
        {
            BaseFontForName = BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + @"/ML.TTF", BaseFont.IDENTITY_H, false);
            Document = new Document(PageSize.A4.Rotate()); //通过PageSize.A4.Rotate()设置Document中的pagesize
            // FileMode.Create replaces any existing file at path. The page event is attached
            // before Open and before any content, so the end of every page reaches OnEndPage.
            pdfWriter = PdfWriter.GetInstance(Document, new FileStream(path, FileMode.Create));
            myPdfPageEventHelper = new MyPdfPageEventHelper();
            pdfWriter.PageEvent = myPdfPageEventHelper;

            var fontForName = new iTextSharp.text.Font(BaseFontForName, 15, iTextSharp.text.Font.BOLD, new iTextSharp.text.BaseColor(0, 0, 0));
            // Open must come before any Add; all the content methods below assume an open
            // document.
            Document.Open();
        }

        /// <summary>
        /// 将文档写入
        /// </summary>
        public void ExportPDF()
        {
            // Closing ends the last page, which fires OnEndPage for it, and finishes the file; the
            // document takes no more content after this.
            Document.Close();
        }
        /// <summary>
        /// 添加一张图片
        /// </summary>
        /// <param name="Path"></param>
        public void AddPic(System.Drawing.Bitmap Pic)
        {
            var ms = new MemoryStream();
            Pic.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            byte[] bytes = ms.GetBuffer();
            ms.Close();
            Image image = Image.GetInstance(bytes);

            //--判断图片的长宽比，设置图片显示的百分比
            int p正文宽度 = (int)(((700d) / (Pic.Width)) * 100);
            int p正文高度 = (int)(((300d) / (Pic.Height)) * 100);
            int p最终百分比 = p正文宽度 > p正文高度 ? p正文高度 : p正文宽度;
            image.ScalePercent(p最终百分比);
            image.Alignment = 1;

            Document.Add(image);

        }

        /// <summary>
        /// 添加段落的卡片名称
        /// </summary>
        /// <param name="name"></param>
        public void AddParagraphName(string name)
        {
            // Each wrapper forwards to the PdfHelper method of the same name with this object's
            // Document, so it works only between the constructor and ExportPDF.
            PdfHelper.AddParagraphName(Document, name);
        }
        /// <summary>
        /// 添加小标题
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public void AddSmallHearText(string name)
        {
            PdfHelper.AddSmallHearText(Document, name);
        }
        /// <summary>
        /// 添加一行文本
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public void AddOneText(string Txt)
        {
            PdfHelper.AddOneText(Document, Txt);
        }

        /// <summary>
        /// 添加一行的文本(居中)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="Txt"></param>
        public void AddOneTextCenter(string Txt)
        {
            PdfHelper.AddOneTextCenter(Document, Txt);
        }

        /// <summary>
        /// 添加一行的文本(右角)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="Txt"></param>
        public void AddOneTextRight(string Txt)
        {
            PdfHelper.AddOneTextRight(Document, Txt);
        }

        /// <summary>
        /// 添加单行页面级别的文本
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        public void AddOnePageText(string name)
        {
            PdfHelper.AddOnePageText(Document, name);
        }

        /// <summary>
        /// 插入新的一页
        /// </summary>
        public void NewPage()
        {
            Document.NewPage();
        }

        /// <summary>
        /// 在文档中添加表格
        /// </summary>
        /// <param name="pdfPTable"></param>
        public void AddTable(PdfPTable pdfPTable)
        {
            Document.Add(pdfPTable);
        }
    }
}
