namespace UniversalDeviceManager.Extensions
{
	using System;
	using System.ComponentModel;

	/// Это сообщение мы должны получить,
	/// если нам необходимы обновления
	/// условия валидности
	public interface IConditionalExpressions : IDisposable
	{
		/// <summary>
		/// This event is raised when the monitored condition needs re-evaluation. It is expected
		/// only between Start and Stop.
		/// </summary>
		event EventHandler ExpressionEvent;

		/// <summary>
		/// Собственно локальный запуск условия мониторинга
		/// </summary>
		void Start();

		/// <summary>
		/// Остановка локального условия мониторинга
		/// </summary>
		void Stop();
	}

	/// <summary>
	/// Relational operators for comparing values. The Description text is the displayed symbol.
	/// </summary>
	public enum IdentityOperator
	{
		[Description("=")]
		Equally,

		[Description("!=")]
		NotEqually,

		[Description(">")]
		More,

		[Description("<")]
		Less,
	}
}
