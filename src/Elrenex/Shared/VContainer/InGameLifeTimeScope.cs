using Elrenex.Features.Sync.Event;
using VContainer;
using VContainer.Unity;

namespace Elrenex.Shared.VContainer
{
    /// <summary>
    /// The scope of the game being played: its managers, reached through InGamePresenter.
    /// </summary>
    public class InGameLifeTimeScope : LifetimeScope
    {
        public static InGameLifeTimeScope Instance { get; private set; }

        public InGamePresenter InGamePresenter { get; private set; }

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
            InGamePresenter = Container.Resolve<InGamePresenter>();
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        protected override void Configure(IContainerBuilder builder)
        {
            builder.Register<GameEventManager>(Lifetime.Singleton);
            builder.Register<InGamePresenter>(Lifetime.Singleton);
        }
    }

    /// <summary>
    /// The game's managers and whether this program runs the game as its server.
    /// </summary>
    public class InGamePresenter
    {
        private readonly IObjectResolver _resolver;

        public bool IsServer { get; set; }

        public InGamePresenter(IObjectResolver resolver)
        {
            _resolver = resolver;
        }

        public T GetManager<T>()
        {
            return _resolver.Resolve<T>();
        }
    }
}
