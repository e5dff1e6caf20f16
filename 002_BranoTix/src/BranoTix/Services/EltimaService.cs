/*
 * Wraps functions of a native port-bundle library through P/Invoke and adds helpers for checking
 * and starting a local Windows service. AddPort and DeletePair forward to the native imports,
 * passing boxed name objects by reference so the native side can write back into them. The public
 * static fields give callers one shared place to keep the bundle, port name, side and type between
 * calls.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace BranoTix.Services
{
    class EltimaService
    {

        /// <summary>
        /// These are static, so every caller in the process shares one set of values; callers store
        /// names here before passing them by reference to the native calls.
        /// </summary>
        public static object BundleToDelete;
        public static object BundleName;

        public static object aPortName;
        public static StructAndEnum.PortSide aSide;
        public static StructAndEnum.PortType aType;

        public const string ServiceName = "BranoTix";

        //Port and Pair Program Start
       [DllImport("vspdpro.dll", CharSet = CharSet.Unicode)]
        public static extern bool ConnectToLocalService();

       [DllImport("vspdpro.dll",CharSet = CharSet.Unicode)]
        public static extern bool OptionSetIgnoreErrors(bool value);

       [DllImport("vspdpro.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetBundlesNames(ref object BundleNames);

       /// <summary>
       /// Parameters typed object are marshalled as COM variants by default, which is why names are
       /// boxed into object and passed by ref.
       /// </summary>
       [DllImport("vspdpro.dll", CharSet = CharSet.Unicode)]
        private static extern bool BundleAddPort(ref object BundleName, StructAndEnum.PortSide Side, ref object PortName, object Type);

       [DllImport("vspdpro.dll", CharSet = CharSet.Unicode)]
        public static extern bool AddBundle(ref object BundleName);

       [DllImport("vspdpro.dll", CharSet = CharSet.Unicode)]
        public static extern bool DeleteBundle(ref object BundleName);

        public static bool IsPairCreated { get; set; }

        /// <summary>
        /// Public entry point for the private BundleAddPort import, returning the native call's
        /// success flag directly.
        /// </summary>
        public static bool AddPort(ref object BundleName, StructAndEnum.PortSide Side, ref object PortName, object Type)
        {
            return BundleAddPort(ref BundleName, Side, ref PortName, Type);
        }

        public static bool DeletePair(ref object bundleToDelete)
        {
            return DeleteBundle(ref bundleToDelete);
        }

        public static bool ConnectToService(ref object bundleToDelete)
        {

            return ConnectToLocalService();
        }

        /// <summary>
        /// Uses ordinal, case-sensitive Equals against the service name, not the display name, of
        /// each service installed on the local machine.
        /// </summary>
        public static bool ServiceExists(string serviceName)
        {
            return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals(serviceName));

        }

        /// <summary>
        /// Returns true at once if the service is already running; otherwise starts it and waits up
        /// to 30 seconds, and WaitForStatus throws a timeout exception instead of returning false
        /// if that limit passes.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            bool isServiceRunning = true;
            using (ServiceController serviceController = new ServiceController())
            {
                serviceController.ServiceName = serviceName;

                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    isServiceRunning = false;
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        isServiceRunning = true;
                    }
                }
            }
            return isServiceRunning;
            
        }

        //Port and Pair Program End
    }
}
