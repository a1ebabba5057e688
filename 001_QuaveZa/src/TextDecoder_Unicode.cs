/*
 * A UTF-16 decoder. On the first finishing call after DerivativeInit, StreamCheck returns 1 if
 * ReadSize plus streamLength is odd, for example 5 bytes plus 0, and 0 otherwise. Every other call
 * returns 0.
 */
using System.Text;

namespace QuaveZa
{
	namespace Text.TextDecoders
	{
		[TextDecoder]
		public class TextDecoder_Unicode : TextDecoder
		{
			bool finishCheck;

			public TextDecoder_Unicode() : base(Encoding.Unicode) { }

			protected override void DerivativeInit()
			{
				finishCheck = false;
			}

			protected override int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
			{
				int r = 0;
				if(isFinish && !finishCheck)
				{
					if((ReadSize + streamLength) % 2 != 0) r++;
					// Set even when the total is even, so the check is made at most once until
					// DerivativeInit resets it.
					finishCheck = true;
				}

				return r;
			}
		}
	}
}
