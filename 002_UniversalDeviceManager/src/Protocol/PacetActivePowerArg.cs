namespace UniversalDeviceManager.Protocol
{
	using System;
	using System.Collections.Generic;
	using UniversalDeviceManager.Variables;

	public struct PacetActivePowerArg
	{
		/// <summary>
		/// Список переменных на которые ложатся соседствующие строки
		/// </summary>
		/// Можно конечно сделать бит-ассоциацию, но трудно, и особого смысл не вижу
		public IList<ASlaveVariable> Variables;

		/// <summary>
		/// Пакет в котором содержатся данные
		/// </summary>
		public byte[] Pacet;

		/// <summary>
		/// Дата соответствующая первой строке
		/// </summary>
		public DateTime DateTime;

		/// <summary>
		/// BlockCount blocks are read from Pacet starting at BlockOffsetPosition, with the first
		/// one dated by DateTime.
		/// </summary>
		public VariablePeriodType ArchiveType;

		public int BlockCount;

		/// <summary>
		/// Смещение до значениий активной мощности
		/// </summary>
		public int BlockOffsetPosition;
	}
}
