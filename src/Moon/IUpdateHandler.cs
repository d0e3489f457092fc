namespace Moon
{
	/// <summary>
	/// The phase of the frame in which UpdateManager calls a handler.
	/// </summary>
	public enum UpdateType
	{
		Update,
		TimelineUpdate,
		AfterLateUpdate
	}

	public enum UpdateCategory
	{
		Default
	}

	public interface IUpdateHandlerBase
	{
	}

	public interface IUpdateHandler : IUpdateHandlerBase
	{
		UpdateType UpdateType { get; }

		void OnUpdate(float deltaTime);
	}

	public interface IUpdateHandlerWithExecutionOrderOffset : IUpdateHandler
	{
		int ExecutionOrderOffset { get; }
	}

	/// <summary>
	/// Explicit handlers are not registered; UpdateManager calls each of them by name.
	/// </summary>
	public interface IExplicitUpdateHandlerBase : IUpdateHandlerBase
	{
	}

	public interface IExplicitUpdateHandler : IExplicitUpdateHandlerBase
	{
		void OnUpdate(float deltaTime);
	}

	public interface IExplicitFixedUpdateHandler : IExplicitUpdateHandlerBase
	{
		void OnFixedUpdate(float deltaTime);
	}
}
