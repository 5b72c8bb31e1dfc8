/*
 * Android application base that runs the bootstrapper with modules supplied by a subclass when the
 * app is created.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Extended.MAUI
{
    public abstract class BindableAndroidApplication : Microsoft.Maui.MauiApplication
    {
        protected abstract IEnumerable<Module> CreateModules();

        protected BindableAndroidApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        public override void OnCreate()
        {
            // Bootstrapping runs before base.OnCreate, so whatever it sets up is in place before
            // the MAUI base startup code runs.
            Bootstrapper.Run(CreateModules().ToArray());

            base.OnCreate();
        }
    }
}
