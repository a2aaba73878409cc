/// <summary>
/// Builds boolean expression trees from token arrays in prefix order, where each operator token is
/// followed by as many subtrees as it has operands. Any malformed list yields null instead of a
/// partial tree.
/// </summary>
public class BooleanExpressionFactory
{
	public enum BooleanExpressionType
	{
		NOT = 0,
		AND = 1,
		SeasonPassPurchased = 10,
		EpisodeTwoPurchased = 11
	}

	public static BooleanExpression GetBooleanExpressionFromType(BooleanExpressionType expressionType)
	{
		switch (expressionType)
		{
			case BooleanExpressionType.NOT:
				return new NegationExpression();
			case BooleanExpressionType.AND:
				return new AndExpression();
			case BooleanExpressionType.SeasonPassPurchased:
				return new SeasonPassPurchasedExpression();
			case BooleanExpressionType.EpisodeTwoPurchased:
				return new EpisodeTwoPurchasedExpression();
			default:
				// An unmapped value yields null, which the parser treats as a failed parse.
				return null;
		}
	}

	public static BooleanExpression CreateFromPrefixList(BooleanExpressionType[] prefixList)
	{
		BooleanExpression retVal;

		if (prefixList != null && prefixList.Length > 0)
		{
			int currentToken = 0;
			retVal = CreateFromPrefixListHelper(prefixList, ref currentToken);
			// Tokens left after a complete tree mean the list is malformed, so the result is
			// discarded.
			if (currentToken < prefixList.Length)
			{
				retVal = null;
			}
		}
		else
		{
			retVal = null;
		}

		return retVal;
	}

	private static BooleanExpression CreateFromPrefixListHelper(BooleanExpressionType[] prefixList, ref int currentToken)
	{
		BooleanExpression retVal;

		if (currentToken < prefixList.Length)
		{
			// The shared index advances, so recursive operand parses continue after this token.
			// Non-operator expressions come back as leaves.
			retVal = GetBooleanExpressionFromType(prefixList[currentToken++]);
			if (retVal != null)
			{
				OperatorExpression opExpression = retVal as OperatorExpression;
				if (opExpression != null)
				{
					BooleanExpression[] operands = new BooleanExpression[opExpression.OperandCount];
					bool fail = false;

					for (int ii = 0; ii < opExpression.OperandCount && !fail; ++ii)
					{
						operands[ii] = CreateFromPrefixListHelper(prefixList, ref currentToken);
						// Running out of tokens or hitting an unmapped one makes the operand null.
						// That stops the loop and nulls the parent, so a failure reaches the root.
						fail = (operands[ii] == null);
					}

					if (!fail)
					{
						opExpression.SetOperands(operands);
					}
					else
					{
						retVal = null;
					}
				}
			}
		}
		else
		{
			retVal = null;
		}

		return retVal;
	}
}
