/*
 * Builds the body and Content-Type header of an HTTP POST from added fields, producing either a
 * URL-encoded body or a multipart body. Each Add call appends one entry to four parallel lists
 * (field name, file name, bytes, content type), which stay at equal length so index i describes
 * one field. Adding binary data switches the whole form to multipart, which changes both data and
 * headers, so headers must be read after the last Add. The nested transcoder does the percent and
 * quoted-printable escaping both formats need, and the boundary is drawn once per instance.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace EvdaFen.Net
{
    public class WWWForm_Replacement
    {
        /// <summary>
        /// Parallel to fieldNames, fileNames and types; entry i of each list belongs to the same
        /// field, so every Add must append to all four.
        /// </summary>
        List<byte[]> formData;
        List<string> fieldNames;
        /// <summary>
        /// Null marks a plain text field; a non-null name adds a filename attribute to that part's
        /// disposition in multipart mode.
        /// </summary>
        List<string> fileNames;
        List<string> types;
        byte[] boundary;
        /// <summary>
        /// Set by any AddBinaryData call and never cleared, so one binary field makes the whole
        /// form multipart, text fields included.
        /// </summary>
        bool containsFiles;

        /// <summary>
        /// ASCII is used for the fixed protocol tokens and for turning escaped output back into
        /// strings, which the escaping keeps within the 7-bit range.
        /// </summary>
        internal static System.Text.Encoding DefaultEncoding { get { return System.Text.Encoding.ASCII; } }

        public WWWForm_Replacement()
        {
            formData = new List<byte[]>();
            fieldNames = new List<string>();
            fileNames = new List<string>();
            types = new List<string>();

            // Forty alphanumeric bytes: Next returns 48..109, and the two shifts skip the
            // punctuation between digits and letters. Trace: 57 stays '9', 58 becomes 65 'A', 83
            // becomes 90 'Z', 84 becomes 91 then 97 'a', and 109 becomes 122 'z'.
            boundary = new byte[40];
            System.Random r = new System.Random(unchecked((int)System.DateTime.Now.Ticks));
            for (int i = 0; i < 40; i++)
            {
                int n = r.Next(48, 48 + 62);
                if (n >= 58) n += 7;
                if (n >= 91) n += 6;
                boundary[i] = unchecked((byte)n);
            }
        }

        /// <summary>
        /// Rebuilt on each read from the current lists, with entries written in the order they were
        /// added.
        /// </summary>
        public byte[] data
        {
            get
            {
                // URL-encoded form: name=value pairs joined by '&'. Example: fields "a"="x y" and
                // "b"="1&2" give a=x+y&b=1%262. An empty form yields an empty array.
                if (!containsFiles)
                {
                    byte[] amppersand = DefaultEncoding.GetBytes("&");
                    byte[] equal = DefaultEncoding.GetBytes("=");

                    byte[] postData;
                    using (MemoryStream stream = new MemoryStream(1024))
                    {
                        for (int i = 0; i < formData.Count; i++)
                        {

                            // Names are escaped from their UTF-8 bytes. Values are escaped from
                            // the bytes stored at add time, so each value keeps the encoding
                            // chosen in AddField.
                            byte[] name = WWWTranscoder.URLEncode(System.Text.Encoding.UTF8.GetBytes(fieldNames[i]));
                            byte[] data = formData[i];
                            byte[] value = WWWTranscoder.URLEncode(data);
                            if (i > 0) stream.Write(amppersand, 0, amppersand.Length);
                            stream.Write(name, 0, name.Length);
                            stream.Write(equal, 0, equal.Length);
                            stream.Write(value, 0, value.Length);
                        }
                        postData = stream.ToArray();
                    }
                    return postData;
                }
                else
                {
                    // Multipart form: each part is CRLF, "--", boundary, CRLF, a Content-Type
                    // line, a Content-disposition line, a blank line and the raw bytes. After the
                    // last part comes the closing boundary with a trailing "--".
                    byte[] dDash = DefaultEncoding.GetBytes("--");
                    byte[] crlf = DefaultEncoding.GetBytes("\r\n");
                    byte[] contentType = DefaultEncoding.GetBytes("Content-Type: ");
                    byte[] contentDisposition = DefaultEncoding.GetBytes("Content-disposition: form-data; name=\"");
                    byte[] quote = DefaultEncoding.GetBytes("\"");
                    byte[] fileNameField = DefaultEncoding.GetBytes("; filename=\"");

                    byte[] postData;
                    using (MemoryStream stream = new MemoryStream(1024))
                    {
                        for (int i = 0; i < formData.Count; i++)
                        {
                            // write the boundary for form upload
                            stream.Write(crlf, 0, crlf.Length);
                            stream.Write(dDash, 0, dDash.Length);
                            stream.Write(boundary, 0, boundary.Length);
                            stream.Write(crlf, 0, crlf.Length);

                            // write the disposition, file name if applicable, and content type
                            stream.Write(contentType, 0, contentType.Length);
                            // Text fields also reach this branch once containsFiles is set, so
                            // their stored "text/plain; charset=..." type is written here.
                            byte[] rtnType = System.Text.Encoding.UTF8.GetBytes(types[i]);
                            stream.Write(rtnType, 0, rtnType.Length);
                            stream.Write(crlf, 0, crlf.Length);

                            stream.Write(contentDisposition, 0, contentDisposition.Length);
                            string HeaderName = System.Text.Encoding.UTF8.HeaderName;
                            string fName2 = fieldNames[i];

                            if (!WWWTranscoder.SevenBitClean(fName2, System.Text.Encoding.UTF8) || fName2.IndexOf("=?") > -1)
                            {
                                fName2 = "=?" + HeaderName + "?Q?" + WWWTranscoder.QPEncode(fName2, System.Text.Encoding.UTF8) + "?=";
                            }
                            byte[] rtnFname2 = System.Text.Encoding.UTF8.GetBytes(fName2);

                            stream.Write(rtnFname2, 0, rtnFname2.Length);
                            stream.Write(quote, 0, quote.Length);

                            // Only binary entries carry a file name; text fields stored null and
                            // get no filename attribute.
                            if (fileNames[i] != null)
                            {
                                string fName = fileNames[i];
                                if (!WWWTranscoder.SevenBitClean(fName, System.Text.Encoding.UTF8) || fName.IndexOf("=?") > -1)
                                {
                                    fName = "=?" + HeaderName + "?Q?" + WWWTranscoder.QPEncode(fName, System.Text.Encoding.UTF8) + "?=";
                                }
                                byte[] rtnFname = System.Text.Encoding.UTF8.GetBytes(fName);

                                stream.Write(fileNameField, 0, fileNameField.Length);
                                stream.Write(rtnFname, 0, rtnFname.Length);
                                stream.Write(quote, 0, quote.Length);
                            }

                            // The two CRLFs end the disposition line and add the blank line that
                            // separates part headers from the body.
                            stream.Write(crlf, 0, crlf.Length);
                            stream.Write(crlf, 0, crlf.Length);

                            // write out the actual entity
                            byte[] file = formData[i];
                            stream.Write(file, 0, file.Length);
                        }
                        // terminal boundary
                        stream.Write(crlf, 0, crlf.Length);
                        stream.Write(dDash, 0, dDash.Length);
                        stream.Write(boundary, 0, boundary.Length);
                        stream.Write(dDash, 0, dDash.Length);
                        stream.Write(crlf, 0, crlf.Length);

                        postData = stream.ToArray();
                    }
                    return postData;
                }
            }
        }

        //generate the headers that will get packed with the post
        public Hashtable headers
        {
            get
            {
                Hashtable retval = new Hashtable();
                if (containsFiles)
                {
                    // The boundary bytes are ASCII letters and digits, so decoding them as UTF-8
                    // gives the same characters that data writes between parts.
                    retval["Content-Type"] = "multipart/form-data; boundary=\"" + System.Text.Encoding.UTF8.GetString(this.boundary) + "\"";
                }
                else
                {
                    // this line added to set URL type for POST request
                    retval["Content-Type"] = "application/x-www-form-urlencoded";
                }
                return retval;
            }
        }

        /// <summary>
        /// 添加二进制数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="contents">Contents.</param>
        public void AddBinaryData(string fieldName, byte[] contents)
        {
            // Both defaults are null, so the four-argument overload picks the file name and MIME
            // type from the contents.
            string fileName = null;
            string mimeType = null;
            AddBinaryData(fieldName, contents, mimeType, fileName);
        }
        /// <summary>
        /// 添加二进制数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="contents">Contents.</param>
        /// <param name="fileName">文件名</param>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            string mimeType = null;
            AddBinaryData(fieldName, contents, fileName, mimeType);
        }

        /// <summary>
        /// 添加二进制数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="contents">Contents.</param>
        /// <param name="fileName">文件名</param>
        /// <param name="mimeType">Mime type.</param>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            // Detection needs more than eight bytes and the standard eight-byte PNG signature at
            // the start. An input of exactly eight bytes counts as not PNG even if it matches, and
            // a null contents throws here.
            bool isPng = (contents.Length > 8);
            if (isPng)
            {
                if ((contents[0] != 0x89) || (contents[1] != 0x50) ||
                        (contents[2] != 0x4e) || (contents[3] != 0x47) ||
                        (contents[4] != 0x0d) || (contents[5] != 0x0a) ||
                        (contents[6] != 0x1a) || (contents[7] != 0x0a))
                {
                    isPng = false;
                }
            }
            // Example: field "avatar" with PNG bytes gets file name "avatar.png" and type
            // image/png; other bytes get "avatar.dat" and application/octet-stream. Values passed
            // in explicitly are kept as given.
            if (fileName == null)
                fileName = fieldName + (isPng ? ".png" : ".dat");

            if (mimeType == null)
                mimeType = (isPng ? "image/png" : "application/octet-stream");

            fieldNames.Add(fieldName);
            fileNames.Add(fileName);
            formData.Add(contents);
            types.Add(mimeType);
        }

        /// <summary>
        /// 添加整形数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="i">The index.</param>
        public void AddField(string fieldName, int i)
        {
            // The integer is turned into text and sent through the UTF-8 overload.
            AddField(fieldName, i.ToString());
        }

        /// <summary>
        /// 添加字符串数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="value">Value.</param>
        public void AddField(string fieldName, string value)
        {
            Encoding e = System.Text.Encoding.UTF8;
            AddField(fieldName, value, e);
        }

        /// <summary>
        /// 添加字符串数据
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="value">Value.</param>
        /// <param name="e">编码方式.</param>
        public void AddField(string fieldName, string value, [DefaultValue("System.Text.Encoding.UTF8")] Encoding e)
        {
            // Text fields record a null file name and do not set containsFiles, so a form holding
            // only fields stays URL-encoded. Their type records the encoding's web name, e.g.
            // text/plain; charset="utf-8".
            fieldNames.Add(fieldName);
            fileNames.Add(null);
            formData.Add(e.GetBytes(value));
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        /// <summary>
        /// Default values are defined in the IDL, and the attribute makes it accessible from script.
        /// </summary>
        [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.GenericParameter)]
        [System.Serializable]
        public class DefaultValueAttribute : System.Attribute
        {
            /// <summary>
            /// Holds the string given to the constructor. Equals compares two attributes by this
            /// value, and GetHashCode follows it so equal attributes hash alike.
            /// </summary>
            private object DefaultValue;

            public DefaultValueAttribute(string value)
            {
                DefaultValue = value;
            }

            public object Value
            {
                get { return DefaultValue; }
            }

            public override bool Equals(object obj)
            {
                DefaultValueAttribute dva = obj as DefaultValueAttribute;

                if (dva == null)
                {
                    return false;
                }

                // Two attributes whose values are both null are equal; otherwise the stored
                // object's own Equals decides.
                return (DefaultValue == null) ? (dva.Value == null) : DefaultValue.Equals(dva.Value);
            }

            public override int GetHashCode()
            {
                return (DefaultValue == null) ? base.GetHashCode() : DefaultValue.GetHashCode();
            }
        }

        internal sealed class WWWTranscoder
        {
            /// <summary>
            /// Indexed by a nibble value 0..15 in Byte2Hex. The URL methods pick the lowercase
            /// table and the quoted-printable methods the uppercase one.
            /// </summary>
            static byte[] ucHexChars = DefaultEncoding.GetBytes("0123456789ABCDEF");
            static byte[] lcHexChars = DefaultEncoding.GetBytes("0123456789abcdef");

            static byte urlEscapeChar = (byte)'%';
            static byte urlSpace = (byte)'+';
            /// <summary>
            /// Bytes in this list are escaped by Encode even though they are printable; qpForbidden
            /// plays the same role for quoted-printable.
            /// </summary>
            static byte[] urlForbidden = System.Text.Encoding.ASCII.GetBytes("@&;:<>=?\"'/\\!#%+$,{}|^[]`");

            static byte qpEscapeChar = (byte)'=';
            static byte qpSpace = (byte)'_';
            static byte[] qpForbidden = System.Text.Encoding.ASCII.GetBytes("&;=?\"'%+_");

            /// <summary>
            /// Reads two hex digits at offset and offset+1. '0'-'9' subtract 48, the upper range
            /// subtracts 55 so 'A' is 10, and 'a'-'f' subtract 87. Example: "2B" gives 2*16+11 =
            /// 43, which is '+'. A digit whose value ends up above 15, such as 'G' (16) or any
            /// other printable character, makes the method return '?'.
            /// </summary>
            static byte Hex2Byte(byte[] b, int offset)
            {
                byte ret = 0;
                for (int i = offset; i < offset + 2; i++)
                {
                    ret *= 16;
                    int b_int = (int)b[i];
                    if (b_int >= (int)'0' && b_int <= (int)'9') b_int = b_int - (int)'0';
                    else if (b_int >= (int)'A' && b_int <= (int)'K') b_int = b_int - (int)'7';
                    else if (b_int >= (int)'a' && b_int <= (int)'f') b_int = b_int - (int)'W';
                    if (b_int > 0xf) return (byte)'?';
                    ret += (byte)b_int;
                }
                return ret;
            }
            static byte[] Byte2Hex(byte b, byte[] hexChars)
            {
                byte[] ret = new byte[2];
                // The high nibble comes first: 0x26 becomes "26", and 0xC3 becomes "C3" or "c3"
                // depending on the table passed in.
                ret[0] = hexChars[b >> 4];
                ret[1] = hexChars[b & 0xf];
                return ret;
            }

            // Defaults to Encoding.UTF8
            public static string URLEncode(string toEncode)
            {
                Encoding e = System.Text.Encoding.UTF8;
                return URLEncode(toEncode, e);
            }
            // Lets the caller specify the encoding
            public static string URLEncode(string toEncode, [WWWForm_Replacement.DefaultValueAttribute("Encoding.UTF8")] Encoding e)
            {
                byte[] input = e.GetBytes(toEncode);
                byte[] output = Encode(input, urlEscapeChar, urlSpace, urlForbidden, false);
                return DefaultEncoding.GetString(output, 0, output.Length);
            }
            // Binary version
            public static byte[] URLEncode(byte[] toEncode)
            {
                return Encode(toEncode, urlEscapeChar, urlSpace, urlForbidden, false);
            }

            // Defaults to Encoding.UTF8
            public static string QPEncode(string toEncode)
            {
                Encoding e = System.Text.Encoding.UTF8;
                return QPEncode(toEncode, e);
            }
            // Lets the caller specify the encoding
            public static string QPEncode(string toEncode, [WWWForm_Replacement.DefaultValueAttribute("Encoding.UTF8")] Encoding e)
            {
                byte[] input = e.GetBytes(toEncode);
                byte[] output = Encode(input, qpEscapeChar, qpSpace, qpForbidden, true);
                return DefaultEncoding.GetString(output, 0, output.Length);
            }
            // Binary version
            public static byte[] QPEncode(byte[] toEncode)
            {
                return Encode(toEncode, qpEscapeChar, qpSpace, qpForbidden, true);
            }

            /// <summary>
            /// Spaces become the given space byte. Bytes below 0x20, above 0x7e or in forbidden
            /// become the escape byte plus two hex digits, and all others pass through. Example
            /// with the URL settings: "a b&amp;" gives a+b%26, and UTF-8 "é" (C3 A9) gives %c3%a9.
            /// The stream starts at twice the input length because output can grow up to threefold.
            /// </summary>
            public static byte[] Encode(byte[] input, byte escapeChar, byte space, byte[] forbidden, bool uppercase)
            {
                byte[] rv;
                using (MemoryStream ms = new MemoryStream(input.Length * 2))
                {
                    for (int i = 0; i < input.Length; i++)
                    {
                        if (input[i] == (byte)' ')
                            ms.WriteByte(space);
                        else if (input[i] < 0x20 || input[i] > 0x7e || ByteArrayContains(forbidden, input[i]))
                        {
                            ms.WriteByte(escapeChar);
                            ms.Write(Byte2Hex(input[i], uppercase ? ucHexChars : lcHexChars), 0, 2);
                        }
                        else
                            ms.WriteByte(input[i]);
                    }
                    rv = ms.ToArray();
                }
                return rv;
            }

            private static bool ByteArrayContains(byte[] array, byte b)
            {
                for (int i = 0, l = array.Length; i < l; i++)
                {
                    if (array[i] == b)
                        return true;
                }
                return false;
            }

            // Defaults to Encoding.UTF8
            public static string URLDecode(string toEncode)
            {
                Encoding e = System.Text.Encoding.UTF8;
                return URLDecode(toEncode, e);
            }
            // Lets the caller specify the encoding
            public static string URLDecode(string toEncode, [WWWForm_Replacement.DefaultValueAttribute("Encoding.UTF8")] Encoding e)
            {
                // Escaped text is plain ASCII, so the string is read as ASCII bytes, unescaped,
                // and the result is decoded with e.
                byte[] input = Decode(DefaultEncoding.GetBytes(toEncode), urlEscapeChar, urlSpace);
                return e.GetString(input, 0, input.Length);
            }
            // Binary version
            public static byte[] URLDecode(byte[] toEncode)
            {
                return Decode(toEncode, urlEscapeChar, urlSpace);
            }

            // Defaults to Encoding.UTF8
            public static string QPDecode(string toEncode)
            {
                Encoding e = System.Text.Encoding.UTF8;
                return QPDecode(toEncode, e);
            }
            // Lets the caller specify the encoding
            public static string QPDecode(string toEncode, [WWWForm_Replacement.DefaultValueAttribute("Encoding.UTF8")] Encoding e)
            {
                byte[] input = Decode(DefaultEncoding.GetBytes(toEncode), qpEscapeChar, qpSpace);
                return e.GetString(input, 0, input.Length);
            }
            // Binary version
            public static byte[] QPDecode(byte[] toEncode)
            {
                return Decode(toEncode, qpEscapeChar, qpSpace);
            }

            /// <summary>
            /// Reverses Encode: the space byte becomes ' ', so a literal '+' in URL input turns
            /// into a space. An escape byte followed by at least two more bytes is replaced by the
            /// byte those hex digits give, and i moves past both digits through the two increments
            /// and the loop's own. An escape with fewer than two bytes after it is copied as is.
            /// Example: "a%2Bb" decodes to "a+b".
            /// </summary>
            public static byte[] Decode(byte[] input, byte escapeChar, byte space)
            {
                byte[] rv;
                using (MemoryStream ms = new MemoryStream(input.Length))
                {
                    for (int i = 0; i < input.Length; i++)
                    {
                        if (input[i] == space)
                            ms.WriteByte((byte)' ');
                        else if (input[i] == escapeChar && i + 2 < input.Length)
                        {
                            i++;
                            ms.WriteByte(Hex2Byte(input, i++));
                        }
                        else
                            ms.WriteByte(input[i]);
                    }
                    rv = ms.ToArray();
                }
                return rv;
            }

            // Defaults to Encoding.UTF8
            public static bool SevenBitClean(string s)
            {
                return SevenBitClean(s, System.Text.Encoding.UTF8);
            }
            // Lets the caller specify the encoding
            public static bool SevenBitClean(string s, [WWWForm_Replacement.DefaultValueAttribute("Encoding.UTF8")] Encoding e)
            {
                return SevenBitClean(e.GetBytes(s));
            }
            // Binary version
            public static bool SevenBitClean(byte[] input)
            {
                // True only when every byte lies in 0x20..0x7e, and true for empty input. The
                // multipart writer uses this to decide whether a name needs encoded-word wrapping.
                for (int i = 0; i < input.Length; i++)
                {
                    if (input[i] < 0x20 || input[i] > 0x7e)
                        return false;
                }
                return true;
            }
        }

    }

}
