using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace DalteRia;
/// <summary>
/// Lists an enum's values in the property grid by their [Description], e.g. HourOption.Hour7 as
/// "07:00", and reads that text back to the value.
/// </summary>
public class EnumOptionsConverter(Type type) : EnumConverter(type)
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            return EnumType.GetField(value.ToString()!)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        var field = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description == value as string);
        return field != null ? field.GetValue(null) : base.ConvertFrom(context, culture, value);
    }
}
