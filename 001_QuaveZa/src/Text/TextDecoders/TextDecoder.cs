/*
 * Decodes a stream in small blocks with one encoding, collects the text and counts errors, so that
 * several decoders can be run on the same data and ranked. Init must come before Read. Read can be
 * called again to continue, limited by byte and error caps. Subclasses add error rules through
 * StreamCheck and TextCheck and reset their own state in DerivativeInit. TextDecoderComparer ranks
 * by ErrorCount first and then by ReadSize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuaveZa.Text.TextDecoders
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TextDecoderAttribute : Attribute { }

	public abstract class TextDecoder
	{
		private const int ReadBlockByte = 32;

		public TextDecoder(Encoding encoding)
		{
			this.encoding = encoding;
			this.preamble = encoding.GetPreamble();
			// The buffer is at least 32 bytes and never shorter than the preamble, so the preamble
			// can be checked in the first block.
			this.streamBuf = new byte[Math.Max(ReadBlockByte, preamble.Length)];
			// Sized for the most characters the encoding can produce from one full block, plus
			// one.
			this.textBuf = new char[encoding.GetMaxCharCount(streamBuf.Length) + 1];
		}

		/// <summary>指定のストリームからデコードの準備をします。</summary>
		public void Init(Stream stream)
		{
			this.stream = stream;
			// A new Decoder is taken so that partial byte sequences from a previous stream do not
			// carry over.
			decoder = encoding.GetDecoder();
			errorCount = 0;
			readSize = 0;
			isFinished = false;
			isExistPreamble = false;
			isErrorPreamble = false;
			text.Remove(0, text.Length);

			DerivativeInit();
		}

		/// <summary>文字列に変換します。</summary>
		public bool Read(long maxReadSize, long maxErrorCount)
		{
			try
			{
				// The limits are checked before each block, so reading can go past maxReadSize by
				// up to one block. With a 32-byte buffer and maxReadSize 100, blocks are read at
				// readSize 0, 32, 64 and 96, ending at 128.
				for (; readSize <= maxReadSize && errorCount <= maxErrorCount && !isFinished; )
				{
					// ストリームの読み込み
					int streamOffset = 0, streamLength = stream.Read(streamBuf, 0, streamBuf.Length);

					// 文字列のバイトパターンの確認
					if (readSize == 0 && streamLength >= preamble.Length)
					{
						int i = 0;
						for (; i < preamble.Length; ++i) if (streamBuf[i] != preamble[i]) break;
						if (i == preamble.Length)
						{
							isExistPreamble = true;
							streamLength -= preamble.Length;
							streamOffset += preamble.Length;
							// The preamble bytes are skipped for decoding but still counted, so
							// readSize stays equal to the bytes taken from the stream.
							readSize += preamble.Length;
						}
						else if (PreambleRequired)
						{
							isErrorPreamble = true;
						}
					}

					// 文字列に変換
					int textLength = decoder.GetChars(streamBuf, streamOffset, streamLength, textBuf, 0);
					// A read that returns fewer bytes than the buffer holds is taken as the end of
					// the stream.
					isFinished = streamBuf.Length != streamOffset + streamLength;

					// パターンの確認
					errorCount += BothCheck(
						streamBuf, streamOffset, streamLength,
						textBuf, 0, textLength,
						isFinished);

					readSize += streamLength;
					text.Append(textBuf, 0, textLength);
				}
			}
			catch
			{
				// Any exception makes this decoder the worst possible by error count and stops
				// further reads.
				errorCount = long.MaxValue;
				isFinished = true;
			}

			return isFinished;
		}

		private bool PreambleRequired
		{
			get { return encoding.IsPreambleRequied(); }
		}

		/// <summary>
		/// With the default checks both return 0, so a plain decoder only counts failures through
		/// exceptions and the preamble penalty.
		/// </summary>
		protected virtual int BothCheck(byte[] streamBuf, int streamOffset, int streamLength, char[] textBuf, int textOffset, int textLength, bool isFinish)
		{
			return
				StreamCheck(streamBuf, streamOffset, streamLength, isFinish) +
				TextCheck(textBuf, textOffset, textLength);
		}
		protected virtual int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
		{
			return 0;
		}
		protected virtual int TextCheck(char[] textBuf, int textOffset, int textLength)
		{
			return 0;
		}

		protected abstract void DerivativeInit();

		private Stream stream;
		private long readSize;
		private long errorCount;
		private bool isFinished;
		private bool isExistPreamble;
		private bool isErrorPreamble;
		private readonly StringBuilder text = new StringBuilder();

		protected readonly byte[] preamble;
		protected readonly Encoding encoding;
		protected Decoder decoder;
		protected readonly byte[] streamBuf;
		protected readonly char[] textBuf;

		#region プロパティ

		/// <summary>文字エンコーディングを取得します。</summary>
		public Encoding Encoding { get { return encoding; } }

		/// <summary>読み取ったバイト数を取得します。</summary>
		public long ReadSize { get { return readSize; } }

		/// <summary>読み取り時のエラー数を取得します。</summary>
		public long ErrorCount
		{
			get
			{
				// A required but missing preamble adds text.Length / 256 + 64. For example, 3
				// errors over 1000 characters give 3 + 3 + 64 = 70. The long.MaxValue mark is left
				// unchanged so it cannot overflow.
				return isErrorPreamble && errorCount != long.MaxValue ? errorCount + text.Length / 256 + 64 : errorCount;
			}
		}

		/// <summary>ストリームの最後まで読み取ったかを取得します。</summary>
		public bool IsFinished { get { return isFinished; } }

		/// <summary>エンコードで取得した文字列を取得します。</summary>
		public string Text { get { return text.ToString(); } }

		/// <summary>
		/// Header情報（Preambleなど）が正しく取得できたかどうかを示す値を取得します。
		/// Preamble情報が存在しない場合、nullを返します。
		/// </summary>
		public virtual bool? ExistSpecificPattern
		{
			get
			{
				return preamble.Length == 0 ? null : (bool?)isExistPreamble;
			}
		}

		#endregion
	}
	/// <summary>
	/// ErrorCount, ReadSizeの順で優先して比較する比較子です。
	/// </summary>
	public class TextDecoderComparer : IComparer<TextDecoder>
	{
		public int Compare(TextDecoder x, TextDecoder y)
		{
			int tmp = x.ErrorCount.CompareTo(y.ErrorCount);
			if (tmp != 0) return tmp;

			return x.ReadSize.CompareTo(y.ReadSize);
		}
	}
}
