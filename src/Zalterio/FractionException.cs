using System;

namespace Zalterio
{
	 /// <summary>
	 /// Exception type for the Zalterio fraction code; it only forwards a message and an inner
	 /// exception to the base.
	 /// </summary>
	 public class FractionException : global::System.Exception
	 {
  		                                                                    
          		 		 		public FractionException (string	Message, global::System.Exception	InnerException)
			: base (Message, InnerException)
		  {
		  }
  		                                                                    
	 }

} // EOF:  namespace 
