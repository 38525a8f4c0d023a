// Stand-in for DevExpress.Data.Filtering: a filter criterion that a grid column applies to its values.
namespace DevExpress.Data.Filtering;

public abstract class CriteriaOperator
{
    public abstract bool Fit(object value);
}

/// <summary>Keeps the values between Begin and End, both included; a null bound is open.</summary>
public class BetweenOperator : CriteriaOperator
{
    public BetweenOperator(string propertyName, object begin, object end)
    {
        PropertyName = propertyName;
        Begin = begin;
        End = end;
    }

    public string PropertyName { get; }
    public object Begin { get; }
    public object End { get; }

    public override bool Fit(object value)
    {
        if (value == null) return false;
        return (Begin == null || Compare(value, Begin) >= 0) && (End == null || Compare(value, End) <= 0);
    }

    private static int Compare(object value, object bound)
    {
        if (value is DateTime date) return date.CompareTo(Convert.ToDateTime(bound));
        return Convert.ToDecimal(value).CompareTo(Convert.ToDecimal(bound));
    }
}
