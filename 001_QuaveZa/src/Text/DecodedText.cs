using System.Text;

namespace QuaveZa.Text
{
    /// <summary>
    /// デコードされた文字列を格納するクラスです。
    /// </summary>
    public class DecodedText
    {
        /// <summary>
        /// 文字列取得します。
        /// </summary>
        public string Text;
        /// <summary>
        /// 使用された <see cref="System.Text.Encoding"/> を取得します。
        /// </summary>
        public System.Text.Encoding Encoding;
        /// <summary>
        /// A null Encoding is printed as the word null instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}", (Encoding == null) ? "null" : Encoding.EncodingName, Text);
        }
    }
    public class DecodedText<TTag>: DecodedText
    {
        /// <summary>
        /// arbitraryObject を取得・設定します。
        /// </summary>
        public TTag Tag;
    }
}
