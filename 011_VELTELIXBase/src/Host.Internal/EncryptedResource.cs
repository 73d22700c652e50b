/*
 * Reads an embedded manifest resource into memory, either as is or by unscrambling it, and
 * ResourceBundle unpacks such a resource into named files. A scrambled resource keeps an int
 * offset in its last four bytes; at that offset sit a 20-byte key and then the payload. Each
 * payload byte has the key byte at i % 20 subtracted, wrapping modulo 256. The stream is disposed
 * in the finally block whichever branch runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
namespace Host.Internal{internal class EncryptedResource{private byte[]data;public EncryptedResource(Type type,string
 resourceName,bool scrambled):this(type.Assembly,resourceName,scrambled){}public EncryptedResource(Assembly assembly,string resourceName,bool
 scrambled){var stream=assembly.GetManifestResourceStream(resourceName);try{var length=(int)stream.Length;
// Bytes before the stored offset are skipped, so only the tail from the offset on is read.
if(scrambled){stream.Seek(-4,SeekOrigin.End);int offset=new BinaryReader(stream).ReadInt32();
// For a 100-byte stream with offset 10, 100-10-4 = 86, and taking off the key leaves 66 payload
// bytes, read from position 30.
length=length-offset-4;stream.Seek(offset,SeekOrigin.Begin);byte[]key=new byte[20];stream.Read(
key,0,key.Length);length-=key.Length;byte[]bytes=new byte[length];stream.Read(bytes,0,
bytes.Length);for(int i=0;i<bytes.Length;i++){byte value=bytes[i];byte shift=
key[i%key.Length];if(value>shift){value-=shift;}else{value=(byte)(value+256-shift);
}bytes[i]=value;}data=bytes;}else{data=new byte[length];stream.Read(data,0,length);}}
finally{if(stream!=null){stream.Dispose();}}}public EncryptedResource(Type type,string resourceName):this
(type,resourceName,true){}public byte[]Data{get{return data;}}}internal class ResourceBundle{
/// <summary>
/// The bundle reads an int count, then per file a length-prefixed UTF-8 name and a length-prefixed
/// body. Names are lowercased so lookups ignore case; a repeated name overwrites the dictionary
/// entry, but both bodies stay in the list in read order.
/// </summary>
private Dictionary<string,byte[]>filesByName=new Dictionary<string,byte[]>();private
List<byte[]>files=new List<byte[]>();public ResourceBundle(Type type,string resourceName):this(type.Assembly
,resourceName){}public ResourceBundle(Assembly assembly,string resourceName){var resource=new EncryptedResource(assembly,resourceName,true);var
 stream=new MemoryStream(resource.Data);var reader=new BinaryReader(stream);var count=reader.ReadInt32
();for(int i=0;i<count;i++){int length=reader.ReadInt32();byte[]nameBytes=reader.ReadBytes
(length);string name=Encoding.UTF8.GetString(nameBytes);length=reader.ReadInt32();byte[]content=
reader.ReadBytes(length);filesByName[name.ToLower()]=content;files.Add(content);}}[System.Runtime.
CompilerServices.IndexerName("Item")]public byte[]this[string fileName]{get{fileName=
fileName.ToLower();return filesByName[fileName];}}[System.Runtime.CompilerServices.IndexerName
("Item")]public byte[]this[int index]{get{return files[index];}}}}
