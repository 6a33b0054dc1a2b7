/*
 * Declares an authentication component built on System.Net types. It holds a credential policy and
 * string properties, returns Authorization results for a challenge or ahead of time, and keeps
 * IAuthenticationModule instances that can be registered, removed, enumerated or bound to a Uri.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;

namespace App.Remoting
{
	internal interface IAuthenticationManager
	{
		ICredentialPolicy CredentialPolicy { get; set; }

		StringDictionary Properties { get; }

		bool IsAuthenticated { get; }

		bool IsSecure { get; }

		void Initialize();

		Authorization Authenticate(string challenge, WebRequest request, ICredentials credentials);

		Authorization PreAuthenticate(WebRequest request, ICredentials credentials);

		void RegisterModule(IAuthenticationModule module);

		void UnregisterModule(IAuthenticationModule module);

		void UnregisterModuleByName(string authenticationScheme);

		IEnumerator Entries { get; }

		void BindModule(Uri uri, Authorization response, IAuthenticationModule module);
	}
}
