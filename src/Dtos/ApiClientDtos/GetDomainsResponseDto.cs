/*
 * Response payload of the domains request, holding the list of domains.
 */
using IxriNia.Dtos.Models;

namespace IxriNia.Dtos.ApiClientDtos
{
    public class GetDomainsResponseDto
    {
        public List<Domain> Domains { get; set; }
    }
}
