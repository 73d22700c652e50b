/*
 * Registers a handler that does nothing for the Windows Runtime InputPane Showing event of a
 * window handle. Every WinRT and expression-tree type is reached through reflection, so the code
 * still loads where those types are absent. Subscribe runs LoadWinRtTypes once per process to fill
 * the static type and method cache, then creates one EventSubscription per handle, and Unsubscribe
 * detaches it. EventSubscription gets the window's pane from the InputPane activation factory
 * through the ComTypes interfaces, then compiles add, remove and handler delegates from expression
 * trees and hands them to WindowsRuntimeMarshal. Subscriptions are kept per thread, so Unsubscribe
 * must run on the thread that subscribed.
 */
#pragma warning disable CS1591 // Suppress warning for missing XML doc comments in internal code

using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Internal
{
    class InputPaneEventBridge
    {
        /// <summary>
        /// Null means the probe has not run yet; otherwise it holds LoadWinRtTypes' result, which
        /// every thread shares.
        /// </summary>
        static bool? isSupported;

        internal static void Subscribe(IntPtr       handle)
        {
            // Double-checked lock: the probe runs once even when several threads subscribe at the
            // same moment, and the inner check stops a thread that waited on the lock from probing
            // again.
            if (!isSupported.HasValue)
            {
                lock (typeof(InputPaneEventBridge))
                {
                    if (!isSupported.HasValue)
                    {
                        try
                        {
                            isSupported = LoadWinRtTypes();
                        }
                        catch
                        {
                            // Any exception during the probe, such as a lookup that returned null
                            // and is used later in LoadWinRtTypes, marks the feature unsupported
                            // for the rest of the process, with no retry.
                            isSupported = false;
                        }
                    }
                }
            }

            if (!isSupported.Value)
                return;

            // Created lazily because the field is ThreadStatic and starts null on each new thread.
            if (subscriptions == null)
                subscriptions = new Dictionary<IntPtr, EventSubscription>();

            // A duplicate handle is ignored, which keeps one registration per window on this
            // thread.
            if (subscriptions.ContainsKey(handle))
                return;


            // Create a managed object to support the keyboard API.
            try
            {
                // If construction throws, no entry is added, so a later Subscribe with the same
                // handle tries again.
                EventSubscription    subscription = new EventSubscription(handle);
                subscriptions.Add(handle,      subscription);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing for an unknown handle, or on a thread that never subscribed.
        /// </summary>
        internal static void Unsubscribe(IntPtr handle)
        {
            if (subscriptions != null)
            {
                EventSubscription    subscription = null;
                if (subscriptions.TryGetValue(handle,     out subscription))
                {
                    // remove the local object.
                    try
                    {
                        subscription.RemoveHandlers();
                    }
                    catch 
                    { 
                    }
                    // The entry is removed even when RemoveHandlers threw, so the handle can be
                    // subscribed again afterwards.
                    subscriptions.Remove(handle);
                }
            }
        }

        /// <summary>
        /// Returns false as soon as one of three lookups is missing, and fields already set stay
        /// set. A missing type or method after those checks surfaces as an exception, which
        /// Subscribe turns into false.
        /// </summary>
        static bool LoadWinRtTypes()
        {
            Type    eventInfoType   = typeof(EventInfo);
            // AddMethod is read as a property through reflection, so a runtime whose EventInfo
            // lacks it reports the feature unsupported.
            PropertyInfo addMethodProp=eventInfoType.GetProperty("AddMethod");
            if (addMethodProp == null)
                return false;

            PropertyInfo removeMethodProp=eventInfoType.GetProperty("RemoveMethod");
            // Open generic definitions, later closed as Func<handler, token> and Action<token>.
            typeAction  = Type.GetType("System.Action`1");
            typeFunc    = Type.GetType("System.Func`2");
            typeEventRegistrationToken=Type.GetType("System.Runtime.InteropServices.WindowsRuntime.EventRegistrationToken");
            typeWindowsRuntimeMarshal=Type.GetType("System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeMarshal");
                            
            if (typeWindowsRuntimeMarshal == null)
                return false;

            methodWinRTGetActivationFactory=typeWindowsRuntimeMarshal.GetMethod("GetActivationFactory",new Type[] { typeof(Type) });
            // The ContentType=WindowsRuntime name resolves only where WinRT metadata is available;
            // null means unsupported.
            typeWinRT_InputPane=Type.GetType("Windows.UI.ViewManagement.InputPane, Windows, ContentType=WindowsRuntime");

            if (typeWinRT_InputPane == null)
                return false;

            EventInfo   winRtShowingEvent   = typeWinRT_InputPane.GetEvent("Showing");
            // The raw add_Showing and remove_Showing accessors are kept so the compiled lambdas
            // can call them directly on the pane.
            methodInfo_WinRT_Showing_add=(MethodInfo)addMethodProp.GetValue(winRtShowingEvent,null);
            methodInfo_WinRT_Showing_remove=(MethodInfo)removeMethodProp.GetValue(winRtShowingEvent, null);

            typeWinRT_InputPaneEvents=Type.GetType("Windows.UI.ViewManagement.InputPaneVisibilityEventArgs, Windows, ContentType=WindowsRuntime");
            Type    teWinRT_TypedEventHandler=Type.GetType(
                "Windows.Foundation.TypedEventHandler`2, Windows, ContentType=WindowsRuntime");
            // Closes TypedEventHandler over InputPane and InputPaneVisibilityEventArgs, the
            // delegate type the Showing event takes.
            typeWinRT_TypedEventHandler = teWinRT_TypedEventHandler.MakeGenericType(typeWinRT_InputPane, typeWinRT_InputPaneEvents);

            MethodInfo  miWinRTAddEventHandle=typeWindowsRuntimeMarshal.GetMethod("AddEventHandler");
            // AddEventHandler and RemoveEventHandler are generic over the handler type, so both
            // are closed over the same TypedEventHandler type; the local variable is reused for
            // the second lookup.
            methodWinRTAddEventHandle=miWinRTAddEventHandle.MakeGenericMethod(new Type[] { typeWinRT_TypedEventHandler });
            miWinRTAddEventHandle=typeWindowsRuntimeMarshal.GetMethod("RemoveEventHandler");
            methodWinRTRemoveEventHandle=miWinRTAddEventHandle.MakeGenericMethod(new Type[] { typeWinRT_TypedEventHandler });

            // System.Core is loaded by its full name so that System.Linq.Expressions can be
            // reached through reflection.
            Assembly    systemCoreAssembly   = Assembly.Load("System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            typeExpression                          = systemCoreAssembly.GetType("System.Linq.Expressions.Expression");
            typeParameterExpression                 = systemCoreAssembly.GetType("System.Linq.Expressions.ParameterExpression");
            typeLambdaExpression                    = systemCoreAssembly.GetType("System.Linq.Expressions.LambdaExpression");
            methodWinRTExpressionParameter          = typeExpression.GetMethod("Parameter",new Type[] { typeof(System.Type), typeof(string) });
            methodWinRTExpressionConstant           = typeExpression.GetMethod("Constant",new Type[] { typeof(object) });
            // Overloads are picked by exact parameter types. The Expression[] parameter here is
            // why the helper methods build arrays of the exact element type.
            methodWinRTExpressionCall               = typeExpression.GetMethod("Call",new Type[] { typeExpression, typeof(MethodInfo), typeExpression.MakeArrayType() });
            methodWinRTExpressionConvert            = typeExpression.GetMethod("Convert", new Type[] { typeExpression, typeof(Type) });
            methodWinRTExpressionEmpty              = typeExpression.GetMethod("Empty", new Type[] { });
            // This Lambda overload takes the delegate type as an argument, so it can be chosen at
            // run time.
            methodWinRTExpressionLambda             = typeExpression.GetMethod("Lambda",new Type[] { typeof(System.Type), typeExpression, typeParameterExpression.MakeArrayType() });
            methodWinRTExpressionLambda_Compile     = typeLambdaExpression.GetMethod("Compile",new Type[] { });

            return true;
        }

        static Type typeAction;
        static Type typeFunc;
        static Type typeEventRegistrationToken;
        static Type typeWindowsRuntimeMarshal;
        static MethodInfo methodWinRTGetActivationFactory;
        static MethodInfo methodInfo_WinRT_Showing_add;
        static MethodInfo methodInfo_WinRT_Showing_remove;
        static MethodInfo methodWinRTAddEventHandle;
        static MethodInfo methodWinRTRemoveEventHandle;
        static Type typeWinRT_InputPane;
        static Type typeWinRT_InputPaneEvents;
        static Type typeWinRT_TypedEventHandler;
        static Type typeExpression;
        static Type typeParameterExpression;
        static Type typeLambdaExpression;
        static MethodInfo methodWinRTExpressionParameter;
        static MethodInfo methodWinRTExpressionConstant;
        static MethodInfo methodWinRTExpressionCall;
        static MethodInfo methodWinRTExpressionConvert;
        static MethodInfo methodWinRTExpressionEmpty;
        static MethodInfo methodWinRTExpressionLambda;
        static MethodInfo methodWinRTExpressionLambda_Compile;

        /// <summary>
        /// Per-thread map from window handle to its live subscription.
        /// </summary>
        [ThreadStatic]
        static Dictionary<IntPtr, EventSubscription> subscriptions;

        class EventSubscription
        {
            /// <summary>
            /// The pane is embedded as a constant in the compiled lambdas. removeHandler and
            /// showingHandler must stay the same instances that were registered, because
            /// RemoveHandlers passes them back.
            /// </summary>
            ComTypes.IInputPane inputPane;
            Delegate  removeHandler;
            Delegate  showingHandler;

            public EventSubscription(IntPtr handle)
            {
                // The handle given to GetPaneForWindow is the value returned by HostWindow.vadq,
                // not the caller's handle.
                handle = HostWindow.vadq(handle, 2);

                // Get the InputPane of the window through the interop interface of its activation factory.
                ComTypes.IInputPaneInterop interop = methodWinRTGetActivationFactory.Invoke(null, new object[] { typeWinRT_InputPane }) as ComTypes.IInputPaneInterop;
                // If the factory does not cast to IInputPaneInterop, interop is null and the next
                // call throws, which Subscribe swallows.
                Guid iid = typeof(ComTypes.IInputPane).GUID;
                inputPane = interop.GetPaneForWindow(handle, ref iid);

                Delegate    actionInfo=CreateAddHandler();
                removeHandler=CreateRemoveHandler();
                showingHandler = CreateShowingHandler();
                // AddEventHandler calls the add delegate with the handler to obtain a token, and
                // keeps the remove delegate to undo the registration later.
                methodWinRTAddEventHandle.Invoke(null, new object[] { actionInfo, removeHandler, showingHandler });
            }

            public void RemoveHandlers()
            {
                // Must receive the same delegate instances that were passed to AddEventHandler, or
                // the registration is not matched.
                methodWinRTRemoveEventHandle.Invoke(null, new object[] { removeHandler, showingHandler });
            }

            object CreateParameter(Type typeVar,string   name)
            {
                return methodWinRTExpressionParameter.Invoke(null, new object[] { typeVar, name });
            }

            Array MakeSingleArray(Type typeVar, object value)
            {
                // Reflection invoke rejects an object[] where Expression[] or
                // ParameterExpression[] is expected, hence the exact element type.
                Array arrayVar = Array.CreateInstance(typeVar, 1);
                arrayVar.SetValue(value, 0);
                return arrayVar;
            }

            object CallOnPane(MethodInfo methodInfoVar, Array  arrayVar)
            {
                // Builds the expression inputPane.Method(args), with the pane wrapped in a
                // Constant, so each lambda is bound to this subscription's pane.
                object  exprCall = methodWinRTExpressionCall.Invoke(null, new object[] { methodWinRTExpressionConstant.Invoke(null, new object[] { inputPane }), methodInfoVar, arrayVar });
                return exprCall;
            }

            Delegate CompileLambda(Type type,object expr, object pram)
            {
                object  exprLambda = methodWinRTExpressionLambda.Invoke(null, new object[] { type, expr, pram });
                // Compile yields a real delegate of the requested type, returned as Delegate for
                // the reflective calls.
                object  delLambda=methodWinRTExpressionLambda_Compile.Invoke(exprLambda,null);
                return (Delegate)delLambda;
            }

            Delegate CreateAddHandler()
            {
                // WinRT event handlers are not able to be added in C# currently,
                // so to get around this add the event handler using an
                // Expression tree that is compiled on the fly.
                object  exprParamInput = CreateParameter(typeWinRT_TypedEventHandler, "addHandler");
                object  exprCall = CallOnPane(methodInfo_WinRT_Showing_add,MakeSingleArray(typeExpression, exprParamInput));
                // Converts the add_Showing result to EventRegistrationToken so that the lambda's
                // return type matches.
                object exprConvert = methodWinRTExpressionConvert.Invoke(null, new object[] { exprCall, typeEventRegistrationToken });

                // Yields Func<TypedEventHandler<InputPane, InputPaneVisibilityEventArgs>,
                // EventRegistrationToken>, the shape of AddEventHandler's first argument.
                Type    addHandlerType = typeFunc.MakeGenericType(typeWinRT_TypedEventHandler, typeEventRegistrationToken);
                return CompileLambda(addHandlerType, exprConvert, MakeSingleArray(typeParameterExpression, exprParamInput));
            }

            Delegate CreateRemoveHandler()
            {
                object  exprParamToken = CreateParameter(typeEventRegistrationToken, "removeHandler");
                object  exprCall = CallOnPane(methodInfo_WinRT_Showing_remove, MakeSingleArray(typeExpression, exprParamToken));

                // Action<EventRegistrationToken>: the body calls remove_Showing with the token it
                // is given.
                Type    removeHandlerType = typeAction.MakeGenericType(typeEventRegistrationToken);
                return CompileLambda(removeHandlerType, exprCall, MakeSingleArray(typeParameterExpression, exprParamToken));
            }

            Delegate CreateShowingHandler()
            {
                // Make the lambda expression correspond to the expected signature.
                // The handler is a TypedEventHandler<InputPane, InputPaneVisibilityEventArgs> with an empty body.
                object  exprSender = CreateParameter(typeWinRT_InputPane, "inputPane");
                object  exprArgs = CreateParameter(typeWinRT_InputPaneEvents, "visArgs");
                // Parameters in sender, args order, matching the Invoke signature of
                // TypedEventHandler.
                Array arrayVar = Array.CreateInstance(typeParameterExpression, 2);
                arrayVar.SetValue(exprSender, 0);
                arrayVar.SetValue(exprArgs, 1);
                // Expression.Empty gives a void no-op body, so the handler does nothing when
                // Showing fires.
                object  exprEmptyBlock = methodWinRTExpressionEmpty.Invoke(null, new object[] { });
                return CompileLambda(typeWinRT_TypedEventHandler, exprEmptyBlock, arrayVar);
            }
        }

        internal static class ComTypes
        {
            /// <summary>
            /// Values 0, 1, 2 follow declaration order and are read from GetTrustLevel's out
            /// parameter, so reordering the members changes their meaning.
            /// </summary>
            internal enum PaneState
            {
                BaseTrust,
                PartialTrust,
                FullTrust
            }

            /// <summary>
            /// Native signature of IInputPaneInterop.
            /// </summary>
            [System.Runtime.InteropServices.ComImport]
            [System.Runtime.InteropServices.Guid("75CF2C57-9195-4931-8332-F0B409E916AF")]
            [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
            internal interface IInputPaneInterop
            {
                /// <summary>
                /// With InterfaceIsIUnknown, methods map to vtable slots in declaration order after
                /// IUnknown; these three fill the IInspectable slots and must stay first.
                /// </summary>
                void GetIids(out uint iidCount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] out System.Guid iids);
                void GetRuntimeClassName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string className);
                void GetTrustLevel(out PaneState trustLevel);
                /// <summary>
                /// Takes the window handle and the IID, and returns the pane marshalled as
                /// IInputPane.
                /// </summary>
                IInputPane GetPaneForWindow(    [System.Runtime.InteropServices.In] nint           appWindow,    [System.Runtime.InteropServices.In] ref System.Guid        riid);
            }


            /// <summary>
            /// Native signature of IInputPane.
            /// </summary>
            [System.Runtime.InteropServices.ComImport]
            [System.Runtime.InteropServices.Guid("8A6B3F26-7090-4793-944C-C3F2CDE26276")]
            [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
            internal interface IInputPane
            {
                /// <summary>
                /// Same slot rule: the three IInspectable methods come first so that the later
                /// methods land on the right vtable entries.
                /// </summary>
                void GetIids(out uint iidCount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] out System.Guid iids);
                void GetRuntimeClassName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string className);
                void GetTrustLevel(out PaneState trustLevel);
                bool IsShowing();
                bool IsOverlapped();
            }
        }
    }
}
