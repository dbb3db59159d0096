/*
 * Shows values unchanged and converts edited text back to the bound property's type, turning blank
 * text into zero.
 */
namespace DalsaLix.Views;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using DalsaLix.Models;

public class VideEnZero : IValueConverter
{
	public static VideEnZero Instance { get; } = new();

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) {
		string? s = value as string;
		if (s == null || s.Trim() == "")
			return System.Convert.ChangeType(value is string ? 0 : value ?? 0, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
		return Calculs.LireMontant(s) is decimal v
			? System.Convert.ChangeType(v, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.InvariantCulture)
			: BindingOperations.DoNothing;
	}
}
