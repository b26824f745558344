/*
 * Three data kinds: string, double and date-time, numbered from zero.
 */
using System;

namespace PRIVARA.ViewModels
{
    public enum DataType
	{
		String,
		Double,
		DateTime
	}
}
