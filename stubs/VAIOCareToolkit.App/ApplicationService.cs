// Stand-in for VAIO Care's toolkit: serves the parts of the host's MEF container.
using System.ComponentModel.Composition.Hosting;

namespace VAIOCareToolkit.App
{
    public class ApplicationService
    {
        private readonly CompositionContainer _container;

        public ApplicationService(CompositionContainer container)
        {
            _container = container;
        }

        public T GetInstanceOf<T>()
        {
            return _container.GetExportedValue<T>();
        }
    }
}
