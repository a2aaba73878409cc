/// <summary>
/// True when both its operands are true; the second is not evaluated when the first is false.
/// </summary>
public class AndExpression : OperatorExpression
{
	public override int OperandCount
	{
		get { return 2; }
	}

	public override bool IsTrue()
	{
		return _operands[0].IsTrue() && _operands[1].IsTrue();
	}

	public override string ToString()
	{
		return "AND(" + _operands[0] + ", " + _operands[1] + ")";
	}
}
