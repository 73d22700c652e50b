/*
 * Encrypts hybrid style: SessionCipher encrypts the data under its session key, and RSA PKCS#1 key
 * exchange wraps that key with the public key. The output holds three length-prefixed blocks, in
 * this order: the wrapped key, the IV and the ciphertext. Decrypt reads them back and unwraps the
 * key with the private key. Sign and Verify use RSA over SHA-256. DefaultKeys holds only a public
 * key, so calling Decrypt or Sign on it throws from GetPrivateKey.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Permissions;
using System.Security.Cryptography;
namespace Host.Internal{internal class RsaHybridCipher{public static RsaHybridCipher DefaultKeys=new RsaHybridCipher(
"<RSAKeyValue>\r\n<Modulus>0NPa0LyWLlQ15/uwMhA5JdRAL+muugAlWQQpKAc/0W3D9ZKRdl7X3yU4brykPKcQaNrHxg7bBitn5TLLrJ6c43jYjtzDbf4RbW/DXzQ+tmeDeV9g4CQehACqBpS3C7HLhdvqYJ7/xrbKmcx//PJW+zGY6gS37/8EIid+NguOtNE=</Modulus>\r\n<Exponent>AQAB</Exponent>\r\n</RSAKeyValue>"
,null);private string publicKeyXml;private string privateKeyXml;public RsaHybridCipher(string publicKeyXml,string privateKeyXml){
// Key and Iv come from the same SessionCipher that transformed the data, so the wrapped key and
// the IV match the ciphertext.
this.publicKeyXml=publicKeyXml;this.privateKeyXml=privateKeyXml;}public byte[]Encrypt(byte[]data){string keyXml=GetPublicKey();RSACryptoServiceProvider
 rsa=new RSACryptoServiceProvider();rsa.FromXmlString(keyXml);SessionCipher session=new SessionCipher(
);data=session.Transform(data,true);RSAPKCS1KeyExchangeFormatter formatter=new RSAPKCS1KeyExchangeFormatter
(rsa);byte[]exchangedKey=formatter.CreateKeyExchange(session.Key);MemoryStream stream=new MemoryStream
();BinaryWriter writer=new BinaryWriter(stream);WriteBlock(writer,exchangedKey);WriteBlock(writer,session.Iv);
// BinaryWriter writes each length as a 4-byte little-endian int before the bytes, so a 16-byte IV
// takes 20 bytes.
WriteBlock(writer,data);writer.Flush();return stream.ToArray();}public byte[]Encrypt(string
 text){byte[]data=System.Text.Encoding.UTF8.GetBytes(text);return Encrypt(data);}
/// <summary>
/// Blocks must be read in the order Encrypt wrote them. A truncated length makes ReadInt32 throw,
/// while a short last block comes back shorter from ReadBytes.
/// </summary>
public byte[]Decrypt(byte[]data){string keyXml=GetPrivateKey();MemoryStream stream=new
MemoryStream(data);BinaryReader reader=new BinaryReader(stream);byte[]exchangedKey=ReadBlock
(reader);byte[]iv=ReadBlock(reader);data=ReadBlock(reader);RSACryptoServiceProvider rsa=
new RSACryptoServiceProvider();rsa.FromXmlString(keyXml);RSAPKCS1KeyExchangeDeformatter
 deformatter=new RSAPKCS1KeyExchangeDeformatter(rsa);byte[]key=deformatter.DecryptKeyExchange
(exchangedKey);SessionCipher session=new SessionCipher(key,iv);return session.Transform(data,false);}public byte[
]Sign(byte[]data){string keyXml=GetPrivateKey();RSACryptoServiceProvider rsa=new RSACryptoServiceProvider
();rsa.FromXmlString(keyXml);return rsa.SignData(data,SHA256.Create());}public
 bool Verify(byte[]data,byte[]signature){string keyXml=GetPublicKey();RSACryptoServiceProvider
 rsa=new RSACryptoServiceProvider();rsa.FromXmlString(keyXml);return rsa.VerifyData
(data,SHA256.Create(),signature);}private string GetPublicKey(){if(publicKeyXml==null){throw new
 Exception();}return publicKeyXml;}private string GetPrivateKey(){if(privateKeyXml==null){throw new Exception
();}return privateKeyXml;}private static void WriteBlock(BinaryWriter writer,byte[]block){writer
.Write(block.Length);writer.Write(block);}private static byte[]ReadBlock(BinaryReader
 reader){int length=reader.ReadInt32();return reader.ReadBytes(length);}}}
