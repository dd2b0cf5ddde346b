// Stand-in for COM late binding between a program and the office suite: a call made through one of
// the program's interop interfaces goes to the stand-in's member of the same name, and a returned
// stand-in object is handed back the same way. Under Mono no COM object can be made.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Office
{
    public class LateBinding : RealProxy, IRemotingTypeInfo
    {
        private readonly object target;

        public LateBinding(object target) : base(typeof(MarshalByRefObject))
        {
            this.target = target;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInterface;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                // An argument left out (Type.Missing) reaches the stand-in as null.
                var result = target.GetType().GetMethod(call.MethodName)
                    .Invoke(target, Array.ConvertAll(call.Args, a => a == Type.Missing ? null : a));
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                if (result != null && returnType.IsInterface && !returnType.IsInstanceOfType(result))
                    result = new LateBinding(result).GetTransparentProxy();
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }
}
