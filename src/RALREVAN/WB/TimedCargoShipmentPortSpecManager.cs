/*
 * Builds port specs from tuning rows and serves them by port context. Initialize walks the rows
 * under the "Default" key in order: a row naming a context starts a new spec, and each following
 * row without one is parsed into that spec. The most recently constructed instance is the one Get
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    /// consists  of list of all cargo's spec and readonly dict to provide context to spec
    public class TimedCargoShipmentPortSpecManager : GameComponent
    {
        //singleton stuff
        private static TimedCargoShipmentPortSpecManager s_instance;
        //dict for corresponding portSpec to its context
        private Dictionary<string, TimedCargoShipmentPortSpec> m_dct_strPortContext_to_pTimedCargoShipmentPortSpec =
            new Dictionary<string, TimedCargoShipmentPortSpec>();

        public TimedCargoShipmentPortSpecManager()
        {
            s_instance = this;
        }

        public static TimedCargoShipmentPortSpecManager Get { get { return s_instance; } }

        ~TimedCargoShipmentPortSpecManager()
        {
            // Clears the static reference only while it still points here, so finalizing an older
            // instance does not drop a newer one.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //creates new portSpec and puts in the dict
        public virtual void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Ports)
        {
            // A null table returns before the clear, so specs from an earlier call stay in place.
            if(dct_lst_Ports == null) return;
            m_dct_strPortContext_to_pTimedCargoShipmentPortSpec.Clear();
            // Keys other than "Default" are ignored; without that key the map stays empty after
            // the clear.
            if(dct_lst_Ports.ContainsKey("Default"))
            {
                TimedCargoShipmentPortSpec pTimedCargoShipmentPortSpec = null;
                foreach(Dictionary<string,string> dct_properties in dct_lst_Ports["Default"])
                {
                    string strPortContext = dct_properties.GetString_Optional("Timed Cargo Shipment Port Context");
                    if(!string.IsNullOrEmpty(strPortContext))
                    {
                        pTimedCargoShipmentPortSpec = new TimedCargoShipmentPortSpec(dct_properties);
                        // A second row naming an already used context makes Add throw.
                        m_dct_strPortContext_to_pTimedCargoShipmentPortSpec.Add(pTimedCargoShipmentPortSpec.PortContext,
                                                                                pTimedCargoShipmentPortSpec);
                    }
                    else
                    {
                        // Continuation rows rely on list order and extend the spec from the
                        // nearest earlier row that named a context.
                        pTimedCargoShipmentPortSpec.ParseRow(dct_properties);
                    }
                }
            }


        }

        //active port spec is returned from the given context
        public TimedCargoShipmentPortSpec GetPortSpec(string strPortContext)
        {
            return m_dct_strPortContext_to_pTimedCargoShipmentPortSpec.TryGetValueOrReturnDefault(strPortContext);
        }
    }
}
