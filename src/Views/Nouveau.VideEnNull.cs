/*
 * Binds an optional decimal amount to text: decimals show in the binding culture, and blank text
 * writes back null.
 */
namespace DalsaLix.Views;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using DalsaLix.Models;

public class VideEnNull : IValueConverter
{
	public static VideEnNull Instance { get; } = new();

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is decimal v ? v.ToString(culture) : "";

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) {
		if (value is string s && !string.IsNullOrWhiteSpace(s))
			return Calculs.LireMontant(s) is decimal v ? v : BindingOperations.DoNothing;
		return null;
	}
}
