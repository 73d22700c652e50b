/*
 * Wraps a thread entry delegate so that its Execute reports Started before the call and Finished
 * afterwards, and reports Aborted when a ThreadAbortException arrives. The CLR raises that
 * exception again after the catch, and other exceptions pass on after Finished.
 */
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using VELTELIX.Base;
namespace Host.Internal{internal class ThreadWrapper{[DllImport("kernel32.dll",EntryPoint="GetCurrentThreadId")]public
static extern int GetCurrentThreadId();private enum ThreadState{Started,Finished,Aborted}private static
 void SetState(ThreadState state){}private string name;private ThreadStart start;private
 ParameterizedThreadStart parameterizedStart;private ThreadWrapper(string name,ThreadStart start,
ParameterizedThreadStart parameterizedStart){this.name=name;this.start=start;this.parameterizedStart=parameterizedStart;}private void
 Execute(object parameter){SetState(ThreadState.Started);try{if(parameterizedStart!=null){parameterizedStart(parameter);}else{start();
}}catch(ThreadAbortException){SetState(ThreadState.Aborted);}finally{SetState(ThreadState.Finished);}}
/// <summary>
/// Each Wrap call binds a new wrapper, so every returned delegate carries its own name and target;
/// the parameterless form runs with a null parameter.
/// </summary>
private void Execute(){Execute(null);}public static ThreadStart Wrap(string name,
ThreadStart start){var wrapper=new ThreadWrapper(name,start,null);return new ThreadStart(
wrapper.Execute);}public static ParameterizedThreadStart Wrap(string name,
ParameterizedThreadStart start){var wrapper=new ThreadWrapper(name,null,start);return new
 ParameterizedThreadStart(wrapper.Execute);}}}
