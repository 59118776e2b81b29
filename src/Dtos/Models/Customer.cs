/*
 * Customer record returned in the company list; GetCompaniesCommand shows customer_id, first and
 * last name, company_name, email and active, where active is a nullable bool.
 */
namespace IxriNia.Dtos.Models
{
    public class Customer
    {
        public int customer_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_name { get; set; }
        public string company_domain { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string postal_code { get; set; }
        public bool? active { get; set; }
    }
}
