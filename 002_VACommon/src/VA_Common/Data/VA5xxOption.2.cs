using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    /// <summary>
    /// handles options available on VA card
    /// </summary>
    public class VA5xxOption : ObservableObject
    {
        /// <summary>
        /// bit0 = 4_20mA board
        /// bit1 = ETH board
        /// bit2 = MBus board
        /// bit3 = Profi board
        /// </summary>
        public const byte Opt_4_20 = 0x1;
        public const byte Opt_ETH = 0x2;
        public const byte Opt_MBus = 0x4;
        public const byte Opt_Profi = 0x8;

    } //VA5xxOption
}
