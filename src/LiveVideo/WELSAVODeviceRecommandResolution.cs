/*
 * Immutable record of one model's recommended width and height, together with its brand, model
 * identifier and model name, all set by the constructor.
 */
namespace MelmeNix.LiveVideo
{
    public class WELSAVODeviceRecommandResolution
    {
        public string Brand { get; }
        public string ModelId { get; }
        public string Model { get; }
        public int Width { get; }
        public int Height { get; }

        public WELSAVODeviceRecommandResolution(string brand, string modelId,
           string model, int width, int height)
        {
            Brand = brand;
            ModelId = modelId;
            Model = model;
            Width = width;
            Height = height;
        }
    }
}
