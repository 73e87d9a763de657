/*
 * Splits an open Word exam paper into separate files for each question and then publishes them.
 * cuttingWord loads the paper into Aspose through its XML. For each child question it copies the
 * bookmarked stem, answer and explanation into name_q, name_a and name_e .docx files, plus a
 * combined name_qa.docx, in a temp folder. It then reopens each combined file in a hidden Word
 * instance to record bookmark offsets on the question objects. convertToHtml turns each part file
 * into HTML by way of a PDF, uploading fonts and images as they are saved, and uploadFile uploads
 * the docx and html files and stores the returned URLs. The methods share only that folder and its
 * file names, so cuttingWord must run before the others and convertToHtml before uploadFile.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

using Newtonsoft.Json.Linq;
using NLog;
using Microsoft.Office.Interop.Word;
using Document = Microsoft.Office.Tools.Word.Document;
using Bookmark = Microsoft.Office.Tools.Word.Bookmark;

using import_questions_c.util;
using import_questions_c.http;
using import_questions_c.common;
using import_questions_c.question;
using import_questions_c.exception;

/** 引用Aspose.words之后使用Document会有歧义，把所有引用Aspose.Words中的类的地方使用全称 */
namespace import_questions_c.cutting
{
    public class CuttingWordDocument
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private object objUnit = WdUnits.wdStory;
        private object objMissing = System.Type.Missing;
        /// <summary>
        /// Blank document whose page colour and background shape are copied onto every per-question
        /// document, replacing whatever the clone of the source carried.
        /// </summary>
        private static Aspose.Words.Document defaultDocument = new Aspose.Words.Document();
		
        /// <summary>
        /// Working folder shared by every method through fixed file names: question name plus _q,
        /// _a, _e or _qa, then .docx or .html. cuttingWord empties it at the start of each run.
        /// </summary>
        private string target = Path.Combine(Path.GetTempPath(), "import_questions_liveclass");

        public CuttingWordDocument()
        {
            // cleanFiles and every Save below need this folder to exist; it is created only when
            // missing, once per instance.
            if(!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }
        }

        // 开始截断
        public void cuttingWord(PaperQuestion root, Document sourceDoc)
        {
            logger.Info("切分Word开始");

            // Runs before the try, so a leftover file that cannot be deleted throws straight to
            // the caller, unwrapped, before any Word instance is started.
            cleanFiles(target);

            object oMissing = System.Type.Missing;
            Microsoft.Office.Interop.Word.Document qaWordDoc = null;

            /**
             * 因为aspose对于网络word的读写支持比较好
             */
            // The Office document is read through its XML so Aspose can load it from memory
            // without saving it to disk first.
            string text = sourceDoc.Range(ref oMissing, ref oMissing).get_XML(false);
            byte[] databys = Encoding.UTF8.GetBytes(text);
            MemoryStream stream = new MemoryStream(databys);
            Aspose.Words.Document src = new Aspose.Words.Document(stream);
            Aspose.Words.DocumentBuilder srcBuilder = new Aspose.Words.DocumentBuilder(src);
            stream.Close();

            // Started only here, where the finally below quits it.
            Microsoft.Office.Interop.Word.Application app = new Microsoft.Office.Interop.Word.Application();
            app.Visible = false;
            try
            { 
                foreach(PaperQuestion question in root.children)
                {
                    // Cloning keeps the source's styles and settings; RemoveAllChildren then
                    // empties it and EnsureMinimum adds back one section with one empty paragraph,
                    // so the builder has somewhere to write.
                    Aspose.Words.Document itemQuestion = src.Clone();
                    itemQuestion.RemoveAllChildren();
                    itemQuestion.EnsureMinimum();
                    itemQuestion.PageColor = defaultDocument.PageColor;
                    itemQuestion.BackgroundShape = defaultDocument.BackgroundShape;
                    Aspose.Words.DocumentBuilder questionBuilder = new Aspose.Words.DocumentBuilder(itemQuestion);

                    // srcBuilder's cursor is never moved and stays at the start of src, so these
                    // values come from the source's first section and are applied to the first
                    // section of the new document.
                    Aspose.Words.PageSetup srcPageSetup = srcBuilder.PageSetup;
                    questionBuilder.PageSetup.PaperSize       = srcPageSetup.PaperSize;
                    questionBuilder.PageSetup.PageWidth       = srcPageSetup.PageWidth;
                    questionBuilder.PageSetup.PageHeight      = srcPageSetup.PageHeight;
                    questionBuilder.PageSetup.Orientation     = srcPageSetup.Orientation;
                    questionBuilder.PageSetup.TopMargin       = srcPageSetup.TopMargin;
                    questionBuilder.PageSetup.BottomMargin    = srcPageSetup.BottomMargin;
                    questionBuilder.PageSetup.LeftMargin      = srcPageSetup.LeftMargin;
                    questionBuilder.PageSetup.RightMargin     = srcPageSetup.RightMargin;
                    questionBuilder.PageSetup.HeaderDistance  = srcPageSetup.HeaderDistance; 
                    questionBuilder.PageSetup.FooterDistance  = srcPageSetup.FooterDistance;

                    itemQuestion.UpdatePageLayout();

                    // qaDoc is a frozen copy of this empty, page-set-up document and serves as the
                    // template each part is extracted into, while itemQuestion itself collects all
                    // three parts and becomes the _qa file.
                    Aspose.Words.Document qaDoc = itemQuestion.Clone();//生成试题word
                    string qaDocFile = Path.Combine(target, question.getName() + "_qa.docx");

                    #region 生成单个试题的word

                    // Parts are appended in the fixed order stem, answer, explanation. A part
                    // without a bookmark is skipped, so its _q/_a/_e file is never written and the
                    // _qa file holds fewer parts.
                    if (question.bookmarkExists())
                    {
                        Bookmark bookmark = question.getBookmark();
                        string tempFile = Path.Combine(target, question.getName() + "_q.docx");

                        // Writes the part file that convertToHtml and uploadFile read later, and
                        // returns the same document so it can be appended to the combined one.
                        Aspose.Words.Document tempDoc = saveAsDocument(tempFile, src, qaDoc, bookmark);

                        questionBuilder.MoveToDocumentEnd();
                        // With UseDestinationStyles, a style whose name already exists in the
                        // combined document keeps the combined document's definition.
                        questionBuilder.InsertDocument(tempDoc, Aspose.Words.ImportFormatMode.UseDestinationStyles);
                    }

                    if (question.answer.bookmarkExists())
                    {
                        Bookmark bookmark = question.answer.getBookmark();
                        string tempFile = Path.Combine(target, question.getName() + "_a.docx");

                        Aspose.Words.Document tempDoc = saveAsDocument(tempFile, src, qaDoc, bookmark);

                        questionBuilder.MoveToDocumentEnd();
                        questionBuilder.InsertDocument(tempDoc, Aspose.Words.ImportFormatMode.UseDestinationStyles);
                    }

                    if (question.explanations.bookmarkExists())
                    {
                        Bookmark bookmark = question.explanations.getBookmark();
                        string tempFile = Path.Combine(target, question.getName() + "_e.docx");

                        Aspose.Words.Document tempDoc = saveAsDocument(tempFile, src, qaDoc, bookmark);

                        questionBuilder.MoveToDocumentEnd();
                        questionBuilder.InsertDocument(tempDoc, Aspose.Words.ImportFormatMode.UseDestinationStyles);
                    }

                    // Any image that is still only linked is downloaded and embedded before the
                    // _qa file is written, so the file holds the image bytes itself.
                    itemQuestion = dowloadLinkImage(itemQuestion);
                    itemQuestion.Save(qaDocFile);

                    object readOnly = true;
                    object isVisible = false;
                    object qaDocPath = qaDocFile;
                    // The combined file is reopened read-only and invisible in the hidden Word
                    // instance, because recordRange reads bookmark offsets through the Word object
                    // model rather than Aspose.
                    qaWordDoc = app.Documents.Open(ref qaDocPath, ref oMissing, ref readOnly, ref oMissing,
                            ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                            ref oMissing, ref isVisible, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                    // The recorded offsets are positions inside this _qa document, not inside the
                    // source paper.
                    recordRange(qaWordDoc, question);
                    ((_Document)qaWordDoc).Close(ref oMissing, ref oMissing, ref oMissing);
                    // Closing and releasing on each pass keeps at most one document open; nulling
                    // qaWordDoc tells the finally block there is nothing left to close.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(qaWordDoc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(qaWordDoc);
                    qaWordDoc = null;
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Each opened document is closed once its offsets are read; qaWordDoc holds one only when
                // the failure came while it was open.
                logger.Info(e);
                // The original exception is only logged, at Info level; the caller receives a new
                // ConvertDocxToHtmlException that does not carry it as inner exception.
                throw new ConvertDocxToHtmlException("cuttingWord exception");
            }
            finally
            {
                if (qaWordDoc != null)
                {
                    ((_Document)qaWordDoc).Close(ref oMissing, ref oMissing, ref oMissing);//必须关掉，不然下次打开此文档的时候保持与close之前的状态一致
                    if (System.Runtime.InteropServices.Marshal.IsComObject(qaWordDoc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(qaWordDoc);
                    qaWordDoc = null;
                }
                ((_Application)app).Quit(ref oMissing, ref oMissing, ref oMissing);
                if (System.Runtime.InteropServices.Marshal.IsComObject(app)) System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
            }

            logger.Info("切分Word结束");
        }

    /*
        删除word中所有的书签
    */
    /*Aspose-Word*/
    /***************************************************************************/
        public void deleteWordBookmark()
        {
            // Opens every non-hidden .docx in the temp folder, removes only bookmarks named q_, a_
            // or e_ followed by exactly 32 word characters, and saves each file in place. For
            // example, q_ plus 32 letters or digits is removed, while q_1 or stem_x stays.
            try
            {
                DirectoryInfo folder = new DirectoryInfo(target);
                FileInfo[] files = folder.GetFiles("*.docx")
                    .Where(file => (file.Attributes & FileAttributes.Hidden) == 0).ToArray(); //查找非隐藏文件

                foreach(FileInfo file in files)
                {
                    Aspose.Words.Document doc = new Aspose.Words.Document(file.FullName);
                    Aspose.Words.BookmarkCollection bookmarks = doc.Range.Bookmarks;

                    // The bookmarks are copied to a list first, so removing one does not change
                    // the collection being enumerated.
                    foreach (Aspose.Words.Bookmark bookmark in bookmarks.Cast<Aspose.Words.Bookmark>().ToList())
                    {
                        if(!Regex.IsMatch(bookmark.Name, @"^(a|q|e)_\w{32}$"))
                        { 
                            continue;
                        }

                        bookmark.Remove();
                    }

                    doc.Save(file.FullName);
                    doc = null;
                }
            }
            catch (Exception e)
            {
                logger.Info(e);
                // A failing file stops the loop; files already processed stay saved without their
                // bookmarks.
                throw new ConvertDocxToHtmlException("deleteWordBookmark exception");
            }
        }


        /// <summary>saveAsDocument</summary>
        ///
        /// <param name="fileName">保存的文件名</param>
        /// <param name="doc">原文档</param>
        /// <param name="emptyDoc">空文档</param>
        /// <param name="bookmark">书签</param>
        private Aspose.Words.Document saveAsDocument(string fileName, Aspose.Words.Document doc, Aspose.Words.Document emptyDoc, Bookmark bookmark)
        {
            // Copies the content between the named bookmark's start and end into a new document
            // built on the template, removes the marker images, embeds linked images and saves it.
            // The bookmark must exist in doc, or asposeBookmark is null and the call throws.
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);
            // The Interop bookmark is matched to the Aspose one by name alone, so the same name
            // must exist in the document loaded from the paper's XML.
            Aspose.Words.Bookmark asposeBookmark = doc.Range.Bookmarks[bookmark.Name];
            Aspose.Words.Document tempDoc = emptyDoc.Clone();

            ArrayList nodes = AsposeWordsUtil.ExtractContent(asposeBookmark.BookmarkStart, asposeBookmark.BookmarkEnd, true);
            tempDoc = AsposeWordsUtil.GenerateDocument(doc, emptyDoc, nodes);

            // Marker images are removed before saving, so they do not appear in the part file or
            // in the HTML made from it.
            deleteAllTags(tempDoc); //删除文档中的标签

            tempDoc = dowloadLinkImage(tempDoc);//下载链接图片
            tempDoc.Save(fileName);
            return tempDoc;
        }
    /***************************************************************************/

        /** 将docx的试题转为html  aspose words + aspose pdf*/
        public void convertToHtml(PaperQuestion root)
        {
            // One options object serves every part file; convertToHtml2 sets a new CSS class
            // prefix on it for each file, so class names differ between the generated HTML files.
            Aspose.Pdf.HtmlSaveOptions options = getOptions();

            logger.Info("convertToHtml start");
            foreach (PaperQuestion question in root.children)
            {
                // Each file name is rebuilt exactly as cuttingWord built it; a part without a
                // bookmark has no docx and is skipped here as well.
                if (question.bookmarkExists())
                {
                    //pdf中的图片依赖问题
                    string docTempFile = Path.Combine(target, question.getName() + "_q.docx");
                    convertToHtml2(docTempFile, options);
                }
                if (question.answer.bookmarkExists())
                {
                    string docTempFile = Path.Combine(target, question.getName() + "_a.docx");
                    convertToHtml2(docTempFile, options);
                }
                if (question.explanations.bookmarkExists())
                {
                    string docTempFile = Path.Combine(target, question.getName() + "_e.docx");
                    convertToHtml2(docTempFile, options);
                }
            }
            logger.Info("convertToHtml end");
        }

        /** 将docx文件和html文件上传到文件服务器上*/
        public void uploadFile(PaperQuestion root)
        {
            Aspose.Pdf.HtmlSaveOptions options = getOptions();
            logger.Info("uploadFile start");
            foreach (PaperQuestion question in root.children)
            {
                # region 上传文件

                // For each existing part, both the docx and the HTML written by convertToHtml are
                // uploaded, and the returned URLs are stored on that part.
                if (question.bookmarkExists())
                {
                    string docTempFile = Path.Combine(target, question.getName() + "_q.docx");//上传单个试题
                    string htmlTempFile = Path.Combine(target, question.getName() + "_q.html");

                    question.docUrl = uploadFile2(docTempFile);
                    question.htmlDocUrl = uploadFile2(htmlTempFile);
                }

                if (question.answer.bookmarkExists())
                {
                    string docTempFile = Path.Combine(target, question.getName() + "_a.docx");
                    string htmlTempFile = Path.Combine(target, question.getName() + "_a.html");

                    question.answer.docUrl = uploadFile2(docTempFile);
                    question.answer.htmlDocUrl = uploadFile2(htmlTempFile);
                }

                if (question.explanations.bookmarkExists())
                {
                    string docTempFile = Path.Combine(target, question.getName() + "_e.docx");
                    string htmlTempFile = Path.Combine(target, question.getName() + "_e.html");

                    question.explanations.docUrl = uploadFile2(docTempFile);
                    question.explanations.htmlDocUrl = uploadFile2(htmlTempFile);
                }

                string qaDocFile = Path.Combine(target, question.getName() + "_qa.docx");//上传整个试题

                // The combined _qa file is uploaded for every question, whichever parts exist.
                question.wholeDocUrl = uploadFile2(qaDocFile);

                #endregion
            }

            logger.Info("uploadFile end");
        }

        /** 将docx文件重新生成，然后生成html文件 */
        private string convertToHtml2(string tempFile, Aspose.Pdf.HtmlSaveOptions options)
        {
            string newName = string.Empty;
            MemoryStream stream = new MemoryStream();
            // The HTML is written next to the docx, for example X_q.docx gives X_q.html, the name
            // uploadFile looks for.
            string htmlTempFile = tempFile.Replace(".docx", ".html");
            try
            {
                //加载word
                Aspose.Words.Document asponseDoc = new Aspose.Words.Document(tempFile);

                
                // Margins are changed only in the section at the builder's cursor, which is the
                // first section.
                Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(asponseDoc);
                //设置页面边距,默认页边距是72磅
                builder.PageSetup.TopMargin = Aspose.Words.ConvertUtil.MillimeterToPoint(0.42);
                builder.PageSetup.BottomMargin = Aspose.Words.ConvertUtil.MillimeterToPoint(0.44);
                // 0.42 mm is about 1.19 pt (0.42 / 25.4 * 72). With left and right margins of 90
                // pt, the left becomes 1.19 pt and the right 90 + 90 - 1.19 ≈ 178.8 pt, so the
                // text width stays the same and the text moves to the left edge.
                double newLeftMargin = Aspose.Words.ConvertUtil.MillimeterToPoint(0.42); //更改左边距

                //右边距=右边距+左边距-更改后左边距,撑大页面许显示完整的内容
                builder.PageSetup.RightMargin += builder.PageSetup.LeftMargin - newLeftMargin;  //右边距 + （左边距-更改后左边距）
                builder.PageSetup.LeftMargin = newLeftMargin;

                asponseDoc.Save(stream, Aspose.Words.SaveFormat.Pdf);

                // The PDF is loaded from the same memory stream that was just written, from its start.
                stream.Position = 0;
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(stream);

                // The prefix is c_ plus the first 8 of a new GUID's 32 hex digits, for example
                // c_3f2a9b1c, and it replaces the prefix set by getOptions.
                options.CssClassNamesPrefix = "c_" + Guid.NewGuid().ToString("N").Substring(0, 8);

                // Saving calls the resource-saving callback for each font and image, so the
                // network uploads happen inside this call.
                pdfDoc.Save(htmlTempFile, options);

                HtmlAdjustHelper.Adjust(htmlTempFile);
            }
            catch (Exception e)
            {
                logger.Info(e);
                throw new ConvertDocxToHtmlException("convert docx to html exception");
            }
            finally
            {
                stream.Close();
            }

            return newName;
        }

        /** 上传单个文件到文件服务器，返回文件地址 */
        private string uploadFile2(string fileName)
        {
            string url = string.Empty;

            try
            {
                string uploadFileUrl = UdpClientHelper.udpInfoVO.uploadFileUrl; //服务器的支持跨域名的文件上传 

                string httpResult = UploadFile.uploadMultipart(uploadFileUrl, fileName);

                // The server's reply is parsed as JSON with a url string property; the anonymous
                // object only supplies the expected shape.
                var body = new { url = string.Empty };

                var obj = JsonHelper.DeserializeAnonymousType(httpResult, body);

                url = obj.url;

            }
            catch (Exception e)
            {
                logger.Info(e);
                throw new ConvertDocxToHtmlException("convert docx to html exception");
            }

            return url;
        }
        /*
            返回Aspose.Pdf对应的html选项参数配置
        */
        static Aspose.Pdf.HtmlSaveOptions getOptions()
        {
            // Images become parts of PNG page backgrounds, fonts are saved as WOFF, only CSS is
            // embedded, and every resource goes through the upload callback, so the HTML points at
            // uploaded files instead of local ones.
            return new Aspose.Pdf.HtmlSaveOptions()
            {
                RasterImagesSavingMode = Aspose.Pdf.HtmlSaveOptions.RasterImagesSavingModes.AsEmbeddedPartsOfPngPageBackground,
                FontSavingMode = Aspose.Pdf.HtmlSaveOptions.FontSavingModes.AlwaysSaveAsWOFF,
                PartsEmbeddingMode = Aspose.Pdf.HtmlSaveOptions.PartsEmbeddingModes.EmbedCssOnly,
                LettersPositioningMethod = Aspose.Pdf.HtmlSaveOptions.LettersPositioningMethods.UseEmUnitsAndCompensationOfRoundingErrorsInCss,
                RemoveEmptyAreasOnTopAndBottom = true,
                CssClassNamesPrefix = "c_" + Guid.NewGuid().ToString("N").Substring(0, 8),
                SplitIntoPages = false,//分页解析出来有问题，还原的排版有问题
                DocumentType = Aspose.Pdf.HtmlDocumentType.Html5,
                CustomResourceSavingStrategy = new Aspose.Pdf.HtmlSaveOptions.ResourceSavingStrategy(Strategy_11_CUSTOM_SAVE_OF_FONTS_AND_IMAGES)
            }; 
        }

        /*
            Aspose.Pdf将word转成html静态资源的存储方式有多种，这里的参数自定义存储方式 
                1：存储的html，图片保存在文件服务器，
                2：然后返回一个每个资源的地址
		*/
        static string Strategy_11_CUSTOM_SAVE_OF_FONTS_AND_IMAGES(Aspose.Pdf.SaveOptions.ResourceSavingInfo resourceSavingInfo)
        {
            // Called by Aspose.Pdf once for each resource during pdfDoc.Save; the string returned
            // is the reference written into the HTML in place of a local file.
            string newName = string.Empty;
            try
            {
                string uploadFileUrl = UdpClientHelper.udpInfoVO.uploadFileUrl; //服务器的支持跨域名的文件上传 
                string httpResult = UploadFile.uploadMultipart(uploadFileUrl, resourceSavingInfo.ContentStream, resourceSavingInfo.SupposedFileName);
                var body = new { url = string.Empty };
                var obj = JsonHelper.DeserializeAnonymousType(httpResult, body);
                newName = obj.url;

            }
            catch (Exception e)
            {
                logger.Info(e);
                throw new ConvertDocxToHtmlException("uploadFile exception");
            }


            // If the returned url does not split into exactly three parts, convertUrl gives an
            // empty string and the link is just the download domain.
            return UdpClientHelper.udpInfoVO.ossDownloadDomain + convertUrl(newName);

        }

        private static string convertUrl(string dfsUrl)
        {
            string result = string.Empty;

            // Example: app/day/file.png splits into three parts and becomes
            // ?appname=app&date=day&filename=file.png; a leading slash or any other part count
            // gives an empty string.
            string[] arr = dfsUrl.Split('/');

            if (arr.Length == 3)
            {
                result = String.Format("?appname={0}&date={1}&filename={2}", arr[0], arr[1], arr[2]);
            }

            return result;
        }

        /**
            删除Word文档中的书签 
        */
        /******************************Microsoft.Office.Interop.Word******************************************/
        private void deleteAllBookmarks(_Document document)
        {
            // Applies the same q_/a_/e_ name rule as deleteWordBookmark, through the Word object
            // model.
            foreach (Microsoft.Office.Interop.Word.Bookmark bookmark in document.Bookmarks)
            {
                if (!Regex.IsMatch(bookmark.Name, @"^(a|q|e)_\w{32}$"))
                {
                    continue;
                }

                bookmark.Delete();
            }
        }

        private void deleteAllTags(Aspose.Words.Document document)
        {

            Aspose.Words.NodeCollection nodes = document.GetChildNodes(Aspose.Words.NodeType.Shape, true);

            // The shapes are copied to a list before any removal, so the loop does not enumerate a
            // collection it is changing.
            foreach (Aspose.Words.Drawing.Shape shape in nodes.Cast<Aspose.Words.Drawing.Shape>().ToList())
            {
                // Example: alternative text stem_start_1.png or answer_end_2.1.png matches, but
                // stem_start_png does not, because at least one group of digits and a dot is
                // needed. The pattern is unanchored, so text around it is allowed.
                if (shape.AlternativeText != null && Regex.IsMatch(shape.AlternativeText, @"(stem|answer|explanations)_(start|end)_(\d+\.)+png"))
                {
                    shape.Remove();
                }
            }
        }

        /** 记录书签的范围 */
        private void recordRange(Microsoft.Office.Interop.Word.Document document, PaperQuestion question)
        {
            // Only q_, a_ and e_ bookmarks with 32 word characters are read; the text after the
            // underscore selects, through isCurrentQuestion, which question receives the offsets.
            foreach (Microsoft.Office.Interop.Word.Bookmark bookmark in document.Bookmarks)
            {
                if (!Regex.IsMatch(bookmark.Name, @"^(a|q|e)_\w{32}$"))
                {
                    continue;
                }

                Range range = bookmark.Range;
                string bookmarkKey = bookmark.Name;
                // keys[0] is the prefix letter and keys[1] is the text up to the next underscore;
                // for example a_ plus 32 letters gives [a, those 32 letters].
                string[] keys = bookmarkKey.Split('_');

                PaperQuestion paperQuestion = question.isCurrentQuestion(keys[1]);

                switch (keys[0])
                {
                    case "q":
                        // Start and End are character positions in the opened _qa document.
                        paperQuestion.rangeStart = range.Start;
                        paperQuestion.rangeEnd = range.End;
                        break;
                    case "a":
                        paperQuestion.answer.rangeStart = range.Start;
                        paperQuestion.answer.rangeEnd = range.End;

                        break;
                    case "e":
                        paperQuestion.explanations.rangeStart = range.Start;
                        paperQuestion.explanations.rangeEnd = range.End;
                        break;
                }
            }
        }

        /** 清理临时文件夹 */
        private void cleanFiles(string srcPath)
        {
            // Deletes every file and subfolder directly inside the folder, subfolders recursively,
            // and keeps the folder itself.
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            FileSystemInfo[] files = dir.GetFileSystemInfos();

            foreach (FileSystemInfo file in files)
            {
                if (file is DirectoryInfo)//判断是否文件夹
                {
                    DirectoryInfo subdir = new DirectoryInfo(file.FullName);
                    subdir.Delete(true);//删除子目录和文件
                }
                else
                {
                    File.Delete(file.FullName);//删除指定文件
                }
            }
        }

        /** 下载word文档中的链接图片,并将其内嵌到word中 */
        private Aspose.Words.Document dowloadLinkImage(Aspose.Words.Document dstDoc)
        {
            // Each shape whose image is only linked is replaced by an embedded copy inserted at
            // the same place; embedded images and shapes without images stay as they are.
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(dstDoc);
            Aspose.Words.NodeCollection nodes = dstDoc.GetChildNodes(Aspose.Words.NodeType.Shape, true);

            foreach(Aspose.Words.Drawing.Shape shape in nodes)
            {
                if(shape.HasImage && shape.ImageData.IsLinkOnly)
                {
                    builder.MoveTo(shape);
                    System.Net.WebClient wb = new System.Net.WebClient();
                    // The download blocks until the whole image is in memory; if it fails, the
                    // exception leaves this method and the save that called it.
                    byte[] imgBys = wb.DownloadData(shape.ImageData.SourceFullName);
                    builder.InsertImage(imgBys);
                    shape.Remove();
                }
            }
            return dstDoc;
        }
    }
}
