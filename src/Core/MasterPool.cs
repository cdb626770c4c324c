/// <summary>
/// The one pool of each kind of template, made on first use: characters (players and monsters)
/// and items.
/// </summary>
public static class MasterPool
{
    private static Model.RPG.Characters.CharacterTemplatePool _characterTemplatePool;
    private static Model.RPG.Items.ItemTemplatePool _itemTemplatePool;

    public static Model.RPG.Characters.CharacterTemplatePool CharacterTemplatePool
    {
        get { return _characterTemplatePool ?? (_characterTemplatePool = new Model.RPG.Characters.CharacterTemplatePool()); }
    }

    public static Model.RPG.Items.ItemTemplatePool ItemTemplatePool
    {
        get { return _itemTemplatePool ?? (_itemTemplatePool = new Model.RPG.Items.ItemTemplatePool()); }
    }
}
