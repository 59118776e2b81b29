/*
 * A customer's site as returned by the sites request; registration_date may be null, and
 * GetSitesCommand may shorten site_description in place.
 */
namespace IxriNia.Dtos.Models
{
    public class Site
    {
        public int customer_plan_site_id { get; set; }
        public int customer_id { get; set; }
        public int customer_plan_id { get; set; }
        public string site_name { get; set; }
        public string site_description { get; set; }
        public DateTime? registration_date { get; set; }
        public bool active { get; set; }
        public bool main_site { get; set; }
        public int tCategoryID { get; set; }
    }
}
