/*
 * Defines the channel object type. It registers no properties of its own, can always be created,
 * and takes a localized default name.
 */
namespace bravobex.Objects
{
	using telrara.Buses;
	using telrara.Data;
	using telrara.Executors;
	using telrara.Objects;
    using bravobex;
	using System;

	public class bravobexChannel : CObject, IChannel, IObject, ICloneable
	{
		public override void initialize()
		{
			base.initialize();
		}

		public override bool isCreatable()
		{
			return true;
		}

		public override string getDefaultName()
		{
			return LocalizerBus.getL("Channel");
		}

		public int ChannelNumber { get; set; }
	}
}
