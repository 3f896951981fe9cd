/*
 * Branch identity sent with each order request, filled from plugin settings.
 */
namespace Get.Plugin.RalleLin.Dtos
{
    public class BranchDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
