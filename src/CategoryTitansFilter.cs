/// <summary>
/// Selects titans of one category. The constructor stores the category and formats it once into the
/// tag "Category{0}Tab", and IsValid compares each entry's category with it.
/// </summary>
public class CategoryTitansFilter : IHangarTitansFilter
{
	private const string InnerTagFormat = "Category{0}Tab";

	private readonly TitanCategory _categoryToSelect;

	private readonly string _innerTag;

	public CategoryTitansFilter(TitanCategory category)
	{
		_categoryToSelect = category;
		_innerTag = string.Format(InnerTagFormat, category);
	}

	public string Tag
	{
		get
		{
			return _innerTag;
		}
	}

	public bool IsValid(TitanCollectionData collectionData)
	{
		return collectionData.category == _categoryToSelect;
	}
}
