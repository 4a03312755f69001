/*
 * Temperature unit stored as ASCII letter codes, 67 for 'C' and 70 for 'F', as in the raw unit
 * byte.
 */
namespace SignedUrl.Messages.Models
{
    public enum EUnit
    {
        Celsius = 'C',
        Fahrenheit = 'F',
    }
}
