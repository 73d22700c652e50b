/*
 * Keeps a per-thread nesting count that is active while above zero; Run restores the count even
 * when the call throws.
 */
using System;
namespace Host.Internal{internal class SuppressionScope:IDisposable{[ThreadStatic]private static int
depth;public SuppressionScope(){Enter();}public void Dispose(){Exit();}public static void Enter()
{depth++;}public static void Exit(){depth--;}public static bool IsActive{get{return depth>0
;}}public static void Run(VELTELIX.Base.Action action){try{Enter();action();}finally{
Exit();}}public static T Run<T>(Producer<T>producer){try{Enter();return producer();}
finally{Exit();}}}}
