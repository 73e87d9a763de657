using System;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace UnInstaller
{
    /// <summary>
    /// 简化MEF的Container创建过程
    /// </summary>
    public static class MEFContainer
    {

        /// <summary>
        /// One container is created lazily and reused, so shared exports stay single instances
        /// across Inject calls.
        /// </summary>
        static CompositionContainer _container;

        /// <summary>
        /// 向MEF容器注入服务
        /// </summary>
        public static void Inject(object obj)
        {
            if (_container == null)
            {
                var catalog = new AggregateCatalog()
                {
                    //宿主程序的dll/exe
                    Catalogs = { new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory),new AssemblyCatalog(typeof(App).Assembly) }
                };
                _container=new CompositionContainer(catalog);
            }

            // If composition fails, the error is printed and handed to the caller, which cannot run
            // with its imports unset.
            try
            {
                _container.ComposeParts(obj);
            }
            catch (CompositionException e)
            {
                //获得部件组合的失败
                Console.WriteLine(e.ToString());
                throw;
            }
        }
    }
}
