/// <summary>
/// True when its one operand is false.
/// </summary>
public class NegationExpression : OperatorExpression
{
	public override int OperandCount
	{
		get { return 1; }
	}

	public override bool IsTrue()
	{
		return !_operands[0].IsTrue();
	}

	public override string ToString()
	{
		return "NOT(" + _operands[0] + ")";
	}
}
