/*
 * Declares three internal EventArgs subclasses, none of which adds members.
 */
using System;

namespace DataDynamics.ActiveReports
{
	internal class RowEventArgs : EventArgs
	{
	}

	internal class CellEventArgs : EventArgs
	{
	}

	internal class ElementEventArgs : EventArgs
	{
	}
}
