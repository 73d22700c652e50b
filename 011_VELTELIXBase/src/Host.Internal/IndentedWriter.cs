/*
 * Builds indented multi-line text in an in-memory StringWriter, which ToString returns. Each level
 * adds four spaces, written only at the start of a line. Dump and WriteCollection print runtime
 * type names; Dumpable values add their own contents after the name, and collection items go one
 * level deeper.
 */
using System.Collections.Generic;
using System.IO;
namespace Host.Internal{internal class IndentedWriter{private TextWriter writer=new StringWriter
();private string indentText=new string(' ',4);private int indentLevel;private bool atLineStart=true;
/// <summary>
/// Indent and Unindent should be paired, because a negative level makes the loop write no
/// indentation.
/// </summary>
public IndentedWriter(){}public void Indent(){indentLevel++;}public void Unindent(){indentLevel--;}private void
 WriteIndented(string text){if(atLineStart){for(int i=0;i<indentLevel;i++){writer.Write(indentText);}}
// Null text writes nothing but still marks the line as started, so a later write gets no
// indentation.
if(text!=null){writer.Write(text);}atLineStart=false;}public void WriteLine(string text){WriteIndented(text
);writer.WriteLine();atLineStart=true;}public void WriteLine(){WriteLine(string.Empty);}public void
 WriteCollection<T>(string title,ICollection<T>items){WriteLine(title);this.Indent();foreach(var item in
items){this.Dump(item);}this.Unindent();}public void Dump(object value){if(value==null){
// For a Dumpable value, the type name and ": " start a line without ending it, so the first
// WriteLine from DumpTo finishes that line.
WriteLine("(null)");return;}var typeName=value.GetType().ToString();var dumpable=value as Dumpable;if(dumpable==
null){WriteLine(typeName);}else{WriteIndented(typeName+": ");dumpable.DumpTo(this);}}public override string ToString
(){writer.Flush();return writer.ToString();}}}
