/*
 * Supplies the text of one revision of a Subversion item, downloaded and decoded on demand. Each
 * read of Text fetches the bytes again and lets AutoTextDecoder pick an encoding from the try
 * list. As a side effect it records the chosen and candidate encodings, so Encoding,
 * FirstEncodingList and NextEncodingList stay null until Text has been read and afterwards reflect
 * the latest read. The item lives in the repository, so there is no local path and it is never
 * reported as obsolete.
 */
using System;
using System.Text;
using RekisaLib.Svn;
using RekisaLib.Utility;
using QuaveZa.Text;
using QuaveZa.Text.TextDecoders;
using System.IO;
using QuaveZa.Collections;

namespace RekisaLib.Text
{
    public class TextSource_Svn : TextSource
    {
        private readonly SvnWrapper.SvnItem info;
        private readonly Encoding[] tryEncodingList;

        private Encoding encoding;
        private Encoding[] firstEncodingList;
        private Encoding[] nextEncodingList;

        public TextSource_Svn(SvnWrapper.SvnItem info, Encoding[] tryEncodingList)
        {
            this.info = info;
            this.tryEncodingList = tryEncodingList;
        }

        /// <summary>
        /// Without an explicit list, decoding tries AppUtility.JapaneseEncodingList.
        /// </summary>
        public TextSource_Svn(SvnWrapper.SvnItem info)
            : this(info, AppUtility.JapaneseEncodingList)
        {
        }

        public String Text
        {
            get
            {
                SvnWrapper wrapper = new SvnWrapper();
                byte[] data = wrapper.GetFile(info);
                AutoTextDecoder decoder = new AutoTextDecoder(tryEncodingList, EncodingStatistics.Default);
                AutoTextDecoder.Result result = decoder.Decode(new MemoryStream(data));
                this.encoding = result.FirstDecoder.Encoding;
                // Keeps only the encodings of the decoders that came out first, in the order they
                // were returned.
                this.firstEncodingList = ListOp.Of<TextDecoder>(result.FirstDecoders).Select<Encoding>(delegate(TextDecoder item) { return item.Encoding; }).ToArray();
                this.nextEncodingList = result.NextEncodings;
                return result.FirstDecoder.Text;
            }
        }

        public String Title
        {
            get { return info.Uri.ToString() + " [" + info.Revision.ToString() + "]"; }
        }

        public String ShortTitle
        {
            get { return "r" + info.Revision.ToString() + " " + System.IO.Path.GetFileName(info.Uri.ToString()); }
        }

        public String FileTitle
        {
            get { return this.ShortTitle; }
        }

        /// <summary>
        /// The Subversion: prefix is the one ArgumentParser.FullPath leaves untouched, so such ids
        /// are never combined with the current folder.
        /// </summary>
        public String Id
        {
            get { return "Subversion:" + info.Uri.ToString() + "[" + info.Revision.ToString() + "]"; }
        }

        public String LocalFilePath
        {
            get { return null; }
        }

        public DateTime ModifyTime
        {
            get { return info.CommitTime; }
        }

        public bool IsObsolete
        {
            get { return false;  }
        }

        public Encoding[] TryEncodingList
        {
            get { return this.tryEncodingList; }
        }

        public Encoding Encoding
        {
            get { return this.encoding; }
        }

        public Encoding[] FirstEncodingList
        {
            get { return this.firstEncodingList; }
        }

        public Encoding[] NextEncodingList
        {
            get { return this.nextEncodingList; }
        }

        /// <summary>
        /// Returns a new source for the same item and revision. Nothing is fetched until that
        /// source's Text is read.
        /// </summary>
        public TextSource GetAnotherEncodingSource(Encoding[] encodingList)
        {
            return new TextSource_Svn(this.info, encodingList);
        }
    }
}
