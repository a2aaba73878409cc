/// <summary>
/// A node of a condition tree that BooleanExpressionFactory builds from a prefix list.
/// </summary>
public abstract class BooleanExpression
{
	public abstract bool IsTrue();
}
