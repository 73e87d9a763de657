/*
 * Builds one shared MEF composition container on first use and fills the [Import] properties of
 * each object passed to Inject. The catalog combines every assembly in the application's base
 * directory with the assembly holding App, so exports from either can satisfy an import.
 * Composition failures are logged and then rethrown.
 */
using FenneNex.live;
using System;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;

namespace FenneNex
{
    public static class MEFContainer
    {
        private static CompositionContainer _container;

        public static void Inject(object obj)
        {
            if (_container == null)
            {
                var catalog = new AggregateCatalog
                {
                    Catalogs = 
                    {
                        // 当前应用程序下的dll都可以作为插件放在该路径下,会被自动加载
                        new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory),
                        // 加载指定的程序集作为插件catalog
                        new AssemblyCatalog(typeof(App).Assembly),
                    }
                };
                // The container lives for the whole process, so later Inject calls reuse the
                // shared parts it has already created.
                _container = new CompositionContainer(catalog);
            }
            try
            {
                System.ComponentModel.Composition.AttributedModelServices.ComposeParts(_container, obj);
            }
            catch (System.ComponentModel.Composition.CompositionException compositionException)
            {
                LogUtil.LogOut(compositionException.ToString());
                // The failure is logged and handed to the caller, which cannot run with its imports unset.
                throw;
            }
        }
    }
}
