/*
 * EUC-JP decoder whose StreamCheck counts the bytes that break EUC-JP byte structure, giving a
 * score for how well a stream fits. The position inside a multi-byte character is kept in
 * byteIndex and firstByte between calls, so a character may span buffers. DerivativeInit resets
 * that position.
 */
namespace QuaveZa.Text.TextDecoders
{
	[TextDecoder]
	public class TextDecoder_EUC_JP : TextDecoder
	{
		public TextDecoder_EUC_JP() : base(System.Text.Encoding.GetEncoding("euc-jp"))
		{
		}
		private int byteIndex;
		private byte firstByte;

		protected override void DerivativeInit()
		{
			this.byteIndex = 0;
		}

		protected override int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
		{
			int ecCount = 0;
			for(int i = 0; i < streamLength; i++)
			{
				byte b = streamBuf[streamOffset + i];
				if(this.byteIndex == 0)
				{
					firstByte = b;

					// ASCII bytes need no follow-up; 0x8E, 0x8F and 0xA1 to 0xFE open a multi-byte
					// character, and any other high byte counts as an error.
					if(b > 0x7F)
					{
						if(b < 0xA1)
						{
							if(b == 0x8E || b == 0x8F) byteIndex = 1; // JIS X 0201 JISX0212
							else ecCount++;
						}
						else if(b <= 0xFE) byteIndex = 1; // JIS收録漢字
						else ecCount++;
					}
				} 
				else
				{
					if(b < 0xA1)
					{
						byteIndex = 0;
						ecCount++;
					}
					else if(firstByte == 0x8F) // JISX0212の文字
					{
						if(b <= 0xFE)
						{
							// A 0x8F lead takes two trailing bytes: byteIndex goes from 1 to 2,
							// then back to 0.
							if(this.byteIndex == 1)	byteIndex = 2;
							else byteIndex = 0;
						}
						else
						{
							ecCount++;
							byteIndex = 0;
						}
					}
					else // 第3バイトが来ない文字（1バイト、2バイト文字）
					{
						byte lastChar;
						switch(firstByte)
						{
							case 0x8E: lastChar = 0xDF; break; // JIS X 0201
							case 0xA4: lastChar = 0xF3; break; // JIS収録漢字
							case 0xA5: lastChar = 0xF6; break; // JIS収録漢字
							default: lastChar = 0xFE; break; // JIS収録漢字
						}
						
						// Example: A4 followed by F4 is above the F3 limit for A4, so it adds one
						// error.
						if(b > lastChar) ecCount++;
						byteIndex = 0;
					}
				}
			}
			if(isFinish)
			{
				// A character cut off at the end of the stream counts as one more error.
				if(this.byteIndex != 0) ecCount++;
				this.byteIndex = 0;
			}
			return ecCount;
		}
	}
}
