/*
 * Holds a selectable model's name, type string and device kind, set once in the constructor and
 * only read afterwards.
 */
namespace Zalnodor
{
    /// <summary>
    /// ターゲットに選べる機種
    /// </summary>
    public class SOLBETORModel
    {
        private readonly string _modelName;
        private readonly string _modelType;
        private readonly ModelBrowseForm.DeviceType _deviceType;

        public SOLBETORModel(string modelName, string modelType, ModelBrowseForm.DeviceType deviceType)
        {
            _modelName = modelName;
            _modelType = modelType;
            _deviceType = deviceType;
        }

        public string ModelName
        {
            get { return _modelName; }
        }

        public string ModelType
        {
            get { return _modelType; }
        }

        public ModelBrowseForm.DeviceType DeviceType
        {
            get { return _deviceType; }
        }

        /// <summary>
        /// List controls that display items by ToString show the model name.
        /// </summary>
        public override string ToString()
        {
            return _modelName;
        }
    }
}
