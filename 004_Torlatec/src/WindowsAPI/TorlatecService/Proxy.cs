namespace Torlatec.WindowsAPI.TorlatecService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://localhost/U5.Common/", ConfigurationName="Melleza.TorlatecService.MellezaWCFService")]
    public interface IMellezaWCFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C1Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/C1ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        byte[] C1(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C1Response")]
        System.Threading.Tasks.Task<byte[]> C1Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/C2ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        long C2(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C2Response")]
        System.Threading.Tasks.Task<long> C2Async(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/C3ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes C3(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C3Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> C3Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C4Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/C4ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        void C4(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C4Response")]
        System.Threading.Tasks.Task C4Async(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C5Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/C5ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes C5(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/C5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/C5Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> C5Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X1Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/X1ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        byte[] X1(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X1Response")]
        System.Threading.Tasks.Task<byte[]> X1Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/X2ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        long X2(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X2Response")]
        System.Threading.Tasks.Task<long> X2Async(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/X3ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes X3(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X3Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> X3Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X4Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/X4ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        void X4(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X4Response")]
        System.Threading.Tasks.Task X4Async(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X5Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/X5ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes X5(byte[] Y);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/X5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/X5Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> X5Async(byte[] Y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W1Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/W1ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        byte[] W1(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W1Response")]
        System.Threading.Tasks.Task<byte[]> W1Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/W2ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        long W2(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W2Response")]
        System.Threading.Tasks.Task<long> W2Async(byte[] Y, byte[] X);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/W3ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes W3(byte[] Y, byte[] X);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W3Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> W3Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W4Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/W4ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        void W4(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W4Response")]
        System.Threading.Tasks.Task W4Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W5Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/W5ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes W5(byte[] Y, byte[] X);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/W5", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/W5Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> W5Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q1Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/Q1ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        byte[] Q1(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q1", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q1Response")]
        System.Threading.Tasks.Task<byte[]> Q1Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/Q2ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        long Q2(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q2", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q2Response")]
        System.Threading.Tasks.Task<long> Q2Async(byte[] Y, byte[] X);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q3Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/Q3ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        Torlatec.Common.ErrorCodes Q3(byte[] Y, byte[] X);

        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q3", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q3Response")]
        System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> Q3Async(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q4Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Torlatec.Common.ExceptionFault), Action="http://localhost/U5.Common/IMellezaWCFService/Q4ExceptionFaultFault", Name="ExceptionFault", Namespace="u5://torlatec.example/2013/05/")]
        void Q4(byte[] Y, byte[] X);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://localhost/U5.Common/IMellezaWCFService/Q4", ReplyAction="http://localhost/U5.Common/IMellezaWCFService/Q4Response")]
        System.Threading.Tasks.Task Q4Async(byte[] Y, byte[] X);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class MellezaWCFServiceClient : System.ServiceModel.ClientBase<IMellezaWCFService>, IMellezaWCFService {
        public MellezaWCFServiceClient() {
        }
        
        public MellezaWCFServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MellezaWCFServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MellezaWCFServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MellezaWCFServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public byte[] C1(byte[] Y) {
            return base.Channel.C1(Y);
        }
        
        public System.Threading.Tasks.Task<byte[]> C1Async(byte[] Y) {
            return base.Channel.C1Async(Y);
        }
        
        public long C2(byte[] Y) {
            return base.Channel.C2(Y);
        }
        
        public System.Threading.Tasks.Task<long> C2Async(byte[] Y) {
            return base.Channel.C2Async(Y);
        }

        public Torlatec.Common.ErrorCodes C3(byte[] Y) {
            return base.Channel.C3(Y);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> C3Async(byte[] Y) {
            return base.Channel.C3Async(Y);
        }
        
        public void C4(byte[] Y) {
            base.Channel.C4(Y);
        }
        
        public System.Threading.Tasks.Task C4Async(byte[] Y) {
            return base.Channel.C4Async(Y);
        }

        public Torlatec.Common.ErrorCodes C5(byte[] Y) {
            return base.Channel.C5(Y);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> C5Async(byte[] Y) {
            return base.Channel.C5Async(Y);
        }

        public byte[] X1(byte[] Y) {
            return base.Channel.X1(Y);
        }
        
        public System.Threading.Tasks.Task<byte[]> X1Async(byte[] Y) {
            return base.Channel.X1Async(Y);
        }
        
        public long X2(byte[] Y) {
            return base.Channel.X2(Y);
        }
        
        public System.Threading.Tasks.Task<long> X2Async(byte[] Y) {
            return base.Channel.X2Async(Y);
        }
        
        public Torlatec.Common.ErrorCodes X3(byte[] Y) {
            return base.Channel.X3(Y);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> X3Async(byte[] Y) {
            return base.Channel.X3Async(Y);
        }
        
        public void X4(byte[] Y) {
            base.Channel.X4(Y);
        }
        
        public System.Threading.Tasks.Task X4Async(byte[] Y) {
            return base.Channel.X4Async(Y);
        }
        
        public Torlatec.Common.ErrorCodes X5(byte[] Y) {
            return base.Channel.X5(Y);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> X5Async(byte[] Y) {
            return base.Channel.X5Async(Y);
        }

        public byte[] W1(byte[] Y, byte[] X) {
            return base.Channel.W1(Y, X);
        }
        
        public System.Threading.Tasks.Task<byte[]> W1Async(byte[] Y, byte[] X) {
            return base.Channel.W1Async(Y, X);
        }
        
        public long W2(byte[] Y, byte[] X) {
            return base.Channel.W2(Y, X);
        }
        
        public System.Threading.Tasks.Task<long> W2Async(byte[] Y, byte[] X) {
            return base.Channel.W2Async(Y, X);
        }

        public Torlatec.Common.ErrorCodes W3(byte[] Y, byte[] X) {
            return base.Channel.W3(Y, X);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> W3Async(byte[] Y, byte[] X) {
            return base.Channel.W3Async(Y, X);
        }
        
        public void W4(byte[] Y, byte[] X) {
            base.Channel.W4(Y, X);
        }
        
        public System.Threading.Tasks.Task W4Async(byte[] Y, byte[] X) {
            return base.Channel.W4Async(Y, X);
        }

        public Torlatec.Common.ErrorCodes W5(byte[] Y, byte[] X) {
            return base.Channel.W5(Y, X);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> W5Async(byte[] Y, byte[] X) {
            return base.Channel.W5Async(Y, X);
        }
        
        public byte[] Q1(byte[] Y, byte[] X) {
            return base.Channel.Q1(Y, X);
        }
        
        public System.Threading.Tasks.Task<byte[]> Q1Async(byte[] Y, byte[] X) {
            return base.Channel.Q1Async(Y, X);
        }
        
        public long Q2(byte[] Y, byte[] X) {
            return base.Channel.Q2(Y, X);
        }
        
        public System.Threading.Tasks.Task<long> Q2Async(byte[] Y, byte[] X) {
            return base.Channel.Q2Async(Y, X);
        }

        public Torlatec.Common.ErrorCodes Q3(byte[] Y, byte[] X) {
            return base.Channel.Q3(Y, X);
        }
        
        public System.Threading.Tasks.Task<Torlatec.Common.ErrorCodes> Q3Async(byte[] Y, byte[] X) {
            return base.Channel.Q3Async(Y, X);
        }
        
        public void Q4(byte[] Y, byte[] X) {
            base.Channel.Q4(Y, X);
        }
        
        public System.Threading.Tasks.Task Q4Async(byte[] Y, byte[] X) {
            return base.Channel.Q4Async(Y, X);
        }
    }
}
