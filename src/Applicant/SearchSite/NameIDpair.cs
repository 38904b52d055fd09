namespace ValreVio.Applicant.SearchSite
{
    /// <summary>
    /// 콤보박스 항목: 표시 이름(DisplayMemberPath "Name")과 값(SelectedValuePath "ID")
    /// </summary>
    public class NameIDpair<TName, TId>
    {
        public NameIDpair(TName name, TId id)
        {
            Name = name;
            ID = id;
        }

        public TName Name { get; }

        public TId ID { get; }
    }
}
