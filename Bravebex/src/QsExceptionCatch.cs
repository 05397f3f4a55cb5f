/*
 * Routes unhandled exceptions from the current AppDomain to ErrorLogger.LogNet, and Unity log
 * messages of warning level or higher to ErrorLogger.Log.
 */
using System;
using UnityEngine;

class QsExceptionCatch : MonoBehaviour
{
    void Start()
    {
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        // The same handler is registered for both the main-thread and the threaded log callbacks,
        // so _erroHandler can run off the main thread.
        Application.RegisterLogCallback(_erroHandler);
        Application.RegisterLogCallbackThreaded(_erroHandler);
    }

    static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        string msg = "==========CurrentDomain_UnhandledException ";
        if (null != sender)
        {
            msg += "  sender:  ";
            msg += sender.ToString();
        }

        if (null != e && null != sender)
        {
            msg += "  error: ";
            msg += e.ExceptionObject;
        }

        ErrorLogger.Instance.LogNet(msg);
    }

    private void _erroHandler(string name, string stack, LogType type)
    {
        // Plain Log messages are ignored; every other listed type is forwarded with its stack text
        // and message.
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert || type == LogType.Warning)
        {
            ErrorLogger.Instance.Log(type, stack, name);
        }
    }
}
