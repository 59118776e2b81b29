/*
 * A site domain; it carries the customer_plan_site_id that Site also has, plus active and main
 * flags.
 */
namespace IxriNia.Dtos.Models
{
    public class Domain
    {
        public int tCustomer_plan_site_domain_id { get; set; }
        public int customer_plan_site_id { get; set; }
        public string domain_name { get; set; }
        public bool active { get; set; }
        public bool main_domain {  get; set; }
    }
}
