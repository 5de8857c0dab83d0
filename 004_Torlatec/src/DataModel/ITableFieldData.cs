namespace Torlatec.DataModel
{
    /// <summary>
    /// A record that carries user-defined fields: the definitions of its table and the values by
    /// field index.
    /// </summary>
    public interface ITableFieldData
    {
        int UserFieldTableId();
        TableField[] UserFieldDef();
        object GetUserFieldIdx(int index);
        void SetUserFieldIdx(int index, object value);
    }
}
