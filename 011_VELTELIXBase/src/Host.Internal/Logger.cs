/*
 * Defining DEBUG keeps the Debug.WriteLine calls compiled in, and RunOnStaThread blocks until its
 * STA message-box thread ends.
 */
#define DEBUG
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
namespace Host.Internal{internal class Logger{public static string FormatTimestamp(string message){
// The hh pattern is a 12-hour clock with no AM/PM marker.
return string.Format("{0:hh:mm:ss.ffff} - {1}",DateTime.Now,message);}public static
void Log(string message){message=FormatTimestamp(message);Debug.WriteLine(message);}public static void
 RunOnStaThread(string message){Thread thread=new Thread(delegate(){SuppressionScope.Enter();MessageBoxDialog.ShowInfo(message,
null);});thread.SetApartmentState(ApartmentState.STA);thread.Start();thread.Join();}}}
