/// <summary>
/// An expression over OperandCount other expressions, handed over by SetOperands.
/// </summary>
public abstract class OperatorExpression : BooleanExpression
{
	protected BooleanExpression[] _operands;

	public abstract int OperandCount { get; }

	public void SetOperands(BooleanExpression[] operands)
	{
		_operands = operands;
	}
}
