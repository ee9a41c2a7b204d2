namespace evtaNor
{
    public class FilterOperator
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
