using System;
using System.IO;
using System.Reflection;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// This Class initializes the correct Intel.SBA.IsvSdk.Isv *.dll and dll methods
    /// </summary>
    /// <exception cref="DllNotFoundException">
    /// In case the Isv Sdk *.dll cannot be found on the machine
    /// </exception>
    internal static class IsvFactory
    {
        /// <summary>
        /// The full type name that must exist in the loaded library. Reflection finds it by this
        /// exact string.
        /// </summary>
        private const String IsvSdkClass = "Intel.SBA.IsvSdk.Isv";
        private static Type loadedClassType;
        private static string _dllPath;

        /// <summary>
        /// Returns the Isv Sdk *.dll path after verifying its trust and its signature.
        /// </summary>
        /// <exception cref="DllNotFoundException">
        /// In case the Isv Sdk *.dll cannot be found on the machine
        /// </exception>
        /// <exception cref="System.Security.Authentication.AuthenticationException">
        /// In case the Isv Sdk *.dll is not trusted or not signed with the expected certificate
        /// </exception>
        private static string DllPath
        {
            // The file is checked again on every access: first that it exists, then that its
            // Authenticode signature is trusted, then that its signer hash equals IntelHash.
            // Loading relies on all three passing.
            get
            {
                String IsvPath;
                bool isFileExist = GetIsvDllPath(out IsvPath);
                if (!isFileExist) throw new System.DllNotFoundException(IsvResources.Dll_not_found_exception);
                var isVerifed = AuthenticDlls.VerifyFileTrust(IsvPath);
                if (!isVerifed)
                {
                    throw new System.Security.Authentication.AuthenticationException();
                }

                isVerifed = AuthenticDlls.VerifyFileSignatureRootHash(IsvPath, AuthenticDlls.IntelHash);
                if (!isVerifed) 
                {
                    throw new System.Security.Authentication.AuthenticationException();
                }

                _dllPath = IsvPath;
                return _dllPath;
            }

        }

        /// <summary>
        /// The path is tried first under the current process's Program Files folder, then under the
        /// other bitness's folder. For example, from a 32-bit process, "Program Files (x86)"
        /// becomes "Program Files".
        /// </summary>
        private static bool GetIsvDllPath(out string IsvPath)
        {
            //Init path and return in case file doesn't exist
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
                    "\\Intel\\Intel(R) Small Business Advantage\\UI\\Intel.SBA.IsvSdk.dll";

            var isFileExist = File.Exists(filePath);

            if (!isFileExist)
            {
                //switch working platform (32/64) and re-check if the file exists
                isFileExist = !filePath.Contains(" (x86)");
                if (!isFileExist)
                {// (x86) - replace with empty
                    filePath = filePath.Replace(" (x86)", string.Empty);
                }
                else
                {// add (x86)
                    // Appending " (x86)" to the Program Files root gives the 32-bit folder when
                    // the process is 64-bit.
                    filePath = filePath.Replace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + " (x86)");
                }
                isFileExist = File.Exists(filePath);
                if (!isFileExist)
                {
                    IsvPath = string.Empty;
                    return false;
                }
            }

            IsvPath = filePath;
            return true;
        }


        /// <summary>
        /// Invokes a method on the dll and returns it's output.
        /// </summary>
        /// <exception cref="Exception">
        /// In case a general exception occurs during loading the dll and trying to invoke the method,
        /// the function will throw a general exception 
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// In case tha parameters are not valid
        /// </exception>
        /// <param name="methodName">Method</param>
        /// <param name="methodParams">Parameters</param>
        /// <returns>Object that contains the return value of the invoked method.</returns>
        public static Object InvokeIsvSdkMethod(string methodName, object[] methodParams)
        {
            // Vars
            object returnValue;
            // The index is kept in step with methodParams so that each type lands in the same slot
            // as its argument.
            int i = 0;
            
            try
            {
                // Load dll and class
                loadedClassType = Assembly.LoadFrom(DllPath).GetType(IsvSdkClass);

                // Get correct signature
                var paramsTypeArray = new Type[methodParams.GetUpperBound(0) + 1];
                // Get types
                foreach (object param in methodParams)
                {
                    // Not suppose to happened, but we MUST validate our assumptions before
                    // Calling methods :]
                    if(param != null)
                        paramsTypeArray[i] = param.GetType();
                    
                    // A null argument leaves its type slot null. methodParams itself must not be
                    // null, or GetUpperBound throws.
                    i++;
                }

                // Get correct overload
                var methodToCall = loadedClassType.GetMethod(methodName, paramsTypeArray);
                
                // Create class instance
                var classInstance = loadedClassType.GetConstructor(Type.EmptyTypes).Invoke(null);
                
                // Invoke method
                returnValue = methodToCall.Invoke(classInstance, methodParams);
            }
            catch(TargetInvocationException e)
            {
                // Unwrap real exception thrown by inner method
                if (e.InnerException != null) throw e.InnerException;
                // Other exceptions, such as a missing method (null methodToCall) or an
                // authentication failure, propagate unchanged.
                throw;
            }

            return returnValue;
        }
    }
}
