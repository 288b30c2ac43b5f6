namespace GarlaLio.Structurals
{
    /// <summary>
    /// Builds the JSON request of a feature from its template and parameters.
    /// </summary>
    public interface IFeatureService
    {
        string GetJsonRequestData(Feature feature);

        Parameter GetParameter(Feature feature, int index);
    }
}
