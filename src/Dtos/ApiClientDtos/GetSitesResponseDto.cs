/*
 * Response payload of the sites request, holding the list of sites.
 */
using IxriNia.Dtos.Models;

namespace IxriNia.Dtos.ApiClientDtos
{
    public class GetSitesResponseDto
    {
        public List<Site> Sites { get; set; }
    }
}
