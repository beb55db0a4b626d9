/*
 * Tests the NeuralNet engine on the four 0/1 input pairs against XOR targets. It covers
 * back-propagation learning, SOMA training that lowers the error within weight bounds, how SOMA
 * picks its leader across calls, and the trackbar handler updating the shown outputs. Outputs
 * writes each row into the perception layer, pulses the net and reads the single output neuron.
 * SummedError adds the absolute differences from xor. Every test calls Initialize first, because
 * the layers exist only after that.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NeuralNetworkT;
using Prediktor1.Classes;
using Xunit;

namespace Prediktor1.Tests {
    public class NeuralNetworkTests {
        readonly double[][] inputs = { new double[] { 0, 0 }, new double[] { 0, 1 }, new double[] { 1, 0 }, new double[] { 1, 1 } };
        readonly double[][] xor = { new double[] { 0 }, new double[] { 1 }, new double[] { 1 }, new double[] { 0 } };
        readonly NeuralNet net = new NeuralNet(null);

        double[] Outputs() {
            return inputs.Select(row => {
                for (int i = 0; i < row.Length; i++) net.PerceptionLayer[i].Output = row[i];
                net.Pulse();
                return net.OutputLayer[0].Output;
            }).ToArray();
        }

        double SummedError() {
            double[] outputs = Outputs();
            return outputs.Select((o, i) => Math.Abs(o - xor[i][0])).Sum();
        }

        [Fact]
        public void BackPropagationLearnsXorWithinTheAllowedError() {
            // A 2-3-1 net has 2×3 + 3×1 = 9 connections, which Initialize returns.
            // HiddenLayers.Count equals the middle size 3.
            Assert.Equal(9, net.Initialize(1, new[] { 2, 3, 1 }));
            Assert.Equal(3, net.HiddenLayers.Count);
            // Stops once the largest error is at most 0.2, or after 2000 cycles of 5 training
            // rounds each. The learning rate is set again on every cycle.
            for (int cycle = 0; cycle < 2000 && Outputs().Select((o, i) => Math.Abs(o - xor[i][0])).Max() > 0.2; cycle++) {
                net.LearningRate = 3;
                net.Train(inputs, xor, TrainingType.BackPropogation, 5);
            }
            double[] outputs = Outputs();
            for (int i = 0; i < xor.Length; i++) Assert.InRange(outputs[i], xor[i][0] - 0.2, xor[i][0] + 0.2);
        }

        [Fact]
        public void SomaLeavesWeightsWithALowerSummedError() {
            int connections = net.Initialize(1, new[] { 2, 3, 1 });
            double before = SummedError();
            // Collects the current weights in layer, neuron and input order, skipping the input
            // layer, and passes them to Train as the start vector.
            double[] start = new double[connections + 1];
            int k = 0;
            foreach (INeuralLayer layer in net.m_layers.Skip(1))
                foreach (INeuron n in layer)
                    foreach (NeuralFactor f in n.Input.Values) start[k++] = f.Weight;

            net.Train(null, -5, 5, 4, 10, 10, 0.1, 0.11, 3, inputs, xor, start);
            // After training, every weight must lie within the -5 to 5 bounds given to Train.
            Assert.True(SummedError() < before);
            Assert.All(net.m_layers.Skip(1).SelectMany(l => l).SelectMany(n => n.Input.Values), f => Assert.InRange(f.Weight, -5, 5));
        }

        [Fact]
        public void SomaTakesItsLeaderFromItsOwnPopulationOnEveryCall() {
            int connections = net.Initialize(1, new[] { 2, 3, 1 });
            double[][] zeros = inputs.Select(row => new double[] { 0 }).ToArray();
            // weights of 5 drive every output near 1, the worst start for expected zeros
            double[] worst = Enumerable.Repeat(5.0, connections).ToArray();
            int[] lower = Enumerable.Repeat(-5, connections).ToArray(), upper = Enumerable.Repeat(5, connections).ToArray();
            SOMA soma = new SOMA(net);
            // The two calls differ only in their sixth argument. After the second call, the test
            // expects leader index 0 and every weight still at 5.
            soma.All2All_OneAfterAnother(0.11, 3, 0.1, 0, 0, 2, lower, upper, inputs, zeros, worst);
            soma.All2All_OneAfterAnother(0.11, 3, 0.1, 0, 0, 1, lower, upper, inputs, zeros, worst);
            Assert.Equal(0, soma.LeaderIndex);
            Assert.All(net.m_layers.Skip(1).SelectMany(l => l).SelectMany(n => n.Input.Values), f => Assert.Equal(5, f.Weight));
        }

        [Fact]
        public void InputTrackBarChangesTheShownOutputs() {
            net.Initialize(1, new[] { 2, 3, 1 });
            // Trained for 2000 rounds at the default learning rate, before the trackbar is used.
            net.Train(inputs, xor, TrainingType.BackPropogation, 2000);
            Neuron input = (Neuron)net.PerceptionLayer[1], output = (Neuron)net.OutputLayer[0];
            // The first input stays at 0 while the trackbar moves the second one.
            net.PerceptionLayer[0].Output = 0;
            using (Panel page = new Panel()) {
                ProgressBar bar = new ProgressBar();
                // The bar is placed 50 pixels to the right of the output's graphic, inside the
                // collection passed through the Tag.
                bar.Location = output.graphicRepresentation.Location + new System.Drawing.Size(50, 0);
                page.Controls.Add(bar);
                // The Tag hands the handler the net and the control collection that it searches
                // for the progress bar.
                TrackBar track = new TrackBar { Minimum = 0, Maximum = 100, Tag = new object[] { net, page.Controls } };
                track.ValueChanged += input.trackbarMove;

                // A value of 100 out of a maximum of 100 sets the input to 1.0.
                track.Value = 100;
                Assert.Equal(1, input.Output);
                Assert.Equal((int)(output.Output * 100), bar.Value);
                Assert.Equal(output.Output.ToString("0.00"), output.m_graphicRepresentation.Text);
                // For the inputs (0, 1) the trained XOR output is above 0.5, and for (0, 0) it is
                // below.
                Assert.True(output.Output > 0.5);
                track.Value = 0;
                Assert.True(output.Output < 0.5);
                Assert.Equal((int)(output.Output * 100), bar.Value);
            }
        }
    }
}
