/*
 * Declares the ticket-template data service interface and its class, both with no members.
 */
namespace DRADEVO.DataService
{
    public interface IDataServicePlantillasTiquet
    {
    }

    public class DataServicePlantillasTiquet : IDataServicePlantillasTiquet
    {
    }
}
