/*
 * Response payload of the companies request: the returned list of customers.
 */
using IxriNia.Dtos.Models;

namespace IxriNia.Dtos.ApiClientDtos
{
    public class GetCompaniesResponseDto
    {
        public List<Customer> Companies { get; set; }
    }
}
