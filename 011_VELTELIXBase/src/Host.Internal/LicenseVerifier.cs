/*
 * IsValid accepts a signature only if its bytes equal the expected bytes in reverse order and the
 * company starts with a fixed prefix.
 */
using System;
using System.Security.Permissions;
using System.Security.Cryptography;
namespace Host.Internal{internal class LicenseVerifier{private const string CompanyPrefix=
"Example Software Ltd";private static readonly byte[]expectedSignature=ParseHex(
"00000000000000000000000000000000");public byte[]signature;public string company;public
 bool IsValid(){if(signature==null){return false;}if(signature.Length!=expectedSignature.Length){return
 false;}for(int i=0;i<signature.Length;i++){if(signature[i]!=expectedSignature[signature.Length-
i-1]){return false;}}if(!company.StartsWith(CompanyPrefix)){return false;}return true;}
/// <summary>
/// Each pair of hex characters becomes one byte, high nibble first.
/// </summary>
private static byte[]ParseHex(string hex){byte[]bytes=new byte[hex.Length/2];for(int
 i=0;i<bytes.Length;i++){byte high=JsonString.FromHexDigit((byte)hex[i*2]);byte
 low=JsonString.FromHexDigit((byte)hex[i*2+1]);bytes[i]=(byte)((high<<4)|low);}return
 bytes;}}}
