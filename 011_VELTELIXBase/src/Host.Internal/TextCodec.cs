/*
 * Provides static text helpers: a salted ASCII hash returned as Base64, whitespace stripping,
 * replacing signature element contents, and a reversible codec. Encode adds key bytes modulo 256
 * and rotates the result by a random offset stored as the first output byte. For five bytes with
 * offset 2, the output holds bytes 2, 3, 4, 0, 1 after that header. Decode undoes the rotation,
 * then subtracts the key. Because the offset is random, the same text encodes differently each
 * time, and non-ASCII characters become question marks.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
namespace Host.Internal{public class TextCodec{private class SignatureReplacer{private string signature;
/// <summary>
/// Groups 1 and 3 keep the tags and only the inner text is replaced. The lazy [\w\W]*? spans
/// newlines and stops at the first closing tag, so
/// "&lt;signature&gt;a&lt;/signature&gt;&lt;signature&gt;b&lt;/signature&gt;" gets both elements
/// replaced separately.
/// </summary>
public SignatureReplacer(string signature){this.signature=signature;}public string Replace(string text){return signatureRegex.Replace
(text,ReplaceMatch);}private string ReplaceMatch(Match match){return match.Groups[1].Value+signature+
match.Groups[3].Value;}}private static byte[]defaultKey=new byte[]{0x11,0x22,0x33,0x44,
0x55,0x66};private static Regex signatureRegex=new Regex(
"(<signature>)([\\w\\W]*?)(</signature>)");public static string ComputeHash(string text,
string salt="PLACEHOLDER_SALT"){text+=salt;byte[]bytes=Encoding.ASCII.GetBytes(
text);var hasher=new Hasher(bytes);var digest=hasher.Result;byte[]hash=digest.Bytes;return Convert
.ToBase64String(hash);}public static string StripWhitespace(string text){var builder=new
 StringBuilder();var chars=text.ToCharArray();for(int i=0;i<chars.Length;
i++){if(!char.IsWhiteSpace(chars[i])){builder.Append(chars[i]);}}return builder
.ToString();}public static string ReplaceSignature(string text,string signature){var replacer=new SignatureReplacer
(signature);return replacer.Replace(text);}public static string Encode(string text){return Encode(
text,defaultKey);}public static string Encode(string text,byte[]key){byte[]bytes=Encoding
.ASCII.GetBytes(text);for(int i=0;i<bytes.Length;i++){bytes[i]=(byte)(bytes[
i]+key[i%key.Length]);}Random random=new Random(Environment.TickCount);byte
 offset=(byte)(random.Next(bytes.Length) & 0xff);byte[]output=new byte[bytes.Length+1];output[0]
=offset;for(int i=0;i<bytes.Length;i++){output[i+1]=bytes[(i+offset)%bytes
.Length];}return Convert.ToBase64String(output);}public static string Decode(string
 text){return Decode(text,defaultKey);}public static string Decode(string text,byte[]key)
{byte[]input=Convert.FromBase64String(text);byte offset=input[0];byte[]bytes=new byte
[input.Length-1];for(int i=0;i<bytes.Length;i++){bytes[(i+offset)%bytes.Length
]=input[i+1];}for(int i=0;i<bytes.Length;i++){byte value=bytes[i];byte
 shift=key[i%key.Length];if(value>shift){value-=shift;}else{value=(byte)(value+256-
shift);}bytes[i]=value;}return Encoding.ASCII.GetString(bytes);}}}
