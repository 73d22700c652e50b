/*
 * Holds a key and IV, either supplied or newly generated, and passes data through a cipher built
 * from an engine, a padding layer and a mode layer. Transform encrypts or decrypts depending on
 * its flag, and builds new cipher objects on every call.
 */
using System.Text;
using System.IO;
using System.Security.Permissions;
using System.Security.Cryptography;
namespace Host.Internal{internal class SessionCipher{private byte[]key;private byte[]iv;
/// <summary>
/// The arrays are stored by reference, so later changes by the caller alter the key and IV used
/// here.
/// </summary>
public SessionCipher(byte[]key,byte[]iv){this.key=key;this.iv=iv;}public SessionCipher(){key=new byte[32];iv=new byte[16];
// Fills the 32-byte key first, then the 16-byte IV, from one random generator.
using(RandomNumberGenerator random=RandomNumberGenerator.Create()){random.GetBytes(key);random.GetBytes(iv);}}public byte[]
Key{get{return key;}}public byte[]Iv{get{return iv;}}public byte[]Transform
(byte[]data,bool encrypt){Rijndael engine=new Rijndael();Padding padding=new Padding(engine);
// The output buffer is sized by GetOutputSize, and the result is cut to the count from
// ProcessBytes plus DoFinal.
ICipher cipher=new CipherMode(padding);AesEngine keyEngine=new AesEngine(key);CipherParams
 parameters=new CipherParams(keyEngine,iv,0,16);cipher.Init(encrypt,parameters);byte[
]output=new byte[cipher.GetOutputSize(data.Length)];int length=cipher.ProcessBytes(
data,output,0);length+=cipher.DoFinal(output,length);byte[]result=new byte[length];System.Array.Copy(output,result,length);return result;}}}
