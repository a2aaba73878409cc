/// <summary>
/// The content sold in the stores. The names are also the names of the asset bundles that hold
/// each product's content, so a bundle name parses to its product.
/// </summary>
public enum Products
{
	Chapter2,
	Chapter3,
	Chapter4,
	Chapter5,
	MakingOfPart0,
	MakingOfPart1,
	MakingOfPart2,
	MakingOfPart3,
	MakingOfPart4,
	MakingOfPart5,
	SeasonPass,
	FullGame
}
