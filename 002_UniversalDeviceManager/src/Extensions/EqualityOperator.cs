namespace UniversalDeviceManager.Extensions
{
	using System.ComponentModel;

	/// <summary>
	/// Comparison operator only basic type <see cref="object"/>
	/// </summary>
	public enum EqualityOperator
	{
		/// <summary>
		/// The Description text is the operator symbol shown to users.
		/// </summary>
		[Description("=")]
		Equally,

		[Description("!=")]
		NotEqually,
	}
}
