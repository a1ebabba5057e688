/*
 * Maps an Encoding to a decoder. On first use it scans this assembly for classes marked with
 * TextDecoderAttribute, builds one of each to learn its Encoding, and caches the type and encoding
 * pairs. GetInstance builds a new instance of the first cached type whose encoding equals the
 * request, or a TextDecoder_Invert when none matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace QuaveZa.Text.TextDecoders
{
    public static class TextDecoderFactory
    {
        private struct TextDecoderInfo
        {
            public Encoding Encoding;
            public Type Type;
        }

        private static TextDecoderInfo[] typeInfoList = null;

        public static TextDecoder GetInstance(Encoding encoding)
        {
            ReadyTypeInfoList();

            foreach (TextDecoderInfo item in typeInfoList)
            {
                if (encoding.Equals(item.Encoding))
                {
                    // A fresh decoder is built on every call, so decoding state is never shared
                    // between callers.
                    ConstructorInfo constructor = item.Type.GetConstructor(Type.EmptyTypes);
                    return (TextDecoder)constructor.Invoke(null);
                }
            }

            return new TextDecoder_Invert(encoding);
        }

        private static void ReadyTypeInfoList()
        {
            // The unlocked test skips the lock once the list is built; the array is assigned only
            // when complete, so no reader sees a partial list.
            if (typeInfoList != null)
                return;
            lock (typeof(TextDecoder))
            {
                if (typeInfoList != null)
                    return;

                Assembly asm = Assembly.GetExecutingAssembly();

                List<TextDecoderInfo> list = new List<TextDecoderInfo>();
                foreach (Type t in asm.GetTypes())
                {
                    // A type that fails here is skipped silently; one without a public
                    // parameterless constructor is an example, since GetConstructor then returns
                    // null and the call through it throws.
                    try
                    {
                        foreach (Attribute attribute in t.GetCustomAttributes(false))
                        {
                            // Only the exact attribute type matches; a subclass of
                            // TextDecoderAttribute would not.
                            if (attribute.GetType().Equals(typeof(TextDecoderAttribute)))
                            {
                                ConstructorInfo constructor = t.GetConstructor(Type.EmptyTypes);
                                TextDecoder dicoder = (TextDecoder)constructor.Invoke(null);
                                TextDecoderInfo info;
                                info.Type = t;
                                info.Encoding = dicoder.Encoding;
                                list.Add(info);
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                typeInfoList = list.ToArray();
            }
        }
    }
}
