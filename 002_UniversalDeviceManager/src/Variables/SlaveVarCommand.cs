namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс командной переменной.
    /// </summary>
    public class SlaveVarCommand : ASlaveCommand
    {
        /// <summary>
        /// Создает экземпляр SlaveVarCommand без маски
        /// </summary>        
        public SlaveVarCommand(string name) : base(0, name){}

        /// <summary>
        /// Создает экземпляр SlaveVarCommand с маской
        /// </summary>        
        public SlaveVarCommand(uint mask, string name) : base(mask, name) { }
    }
}
