/*
 * Records formatted expressions for each watcher, with milliseconds counted from a shared timer
 * started on the first Watch. WriteReport prints only registered watchers, separated by blank
 * lines. One type-wide lock guards the list, the timer and the entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
namespace Host.Internal{internal class ValueWatcher{private static List<ValueWatcher>watchers=new
 List<ValueWatcher>();private static ElapsedTimer timer;private static int lastId;private int id;
/// <summary>
/// Interlocked.Increment gives concurrent constructors distinct ids starting at 1.
/// </summary>
private bool registered;private List<Entry>entries=new List<Entry>();public ValueWatcher(){id=Interlocked
.Increment(ref lastId);}public void Register(){lock(typeof(ValueWatcher)){if(!registered){watchers.Add(
this);registered=true;}}}public void Watch(string format,params object[]args){lock(typeof
(ValueWatcher)){if(timer==null){timer=new ElapsedTimer();timer.Start();}var entry=new Entry();entry.expression
=TraceLogger.FormatMessage(format,args);entry.elapsed=timer.ElapsedMilliseconds;this.entries.Add(entry);}}public static
 void WriteReport(TextWriter output){lock(typeof(ValueWatcher)){var first=true;foreach(var watcher in
watchers){if(first){first=false;}else{output.WriteLine();}output.WriteLine("Watch ID:{0}",
watcher.id);foreach(var entry in watcher.entries){output.WriteLine("{0}: {1}",entry.expression,entry
.elapsed);}}}}private class Entry{public string expression;public int elapsed;}}}
