/*
 * A fully connected feed-forward network of sigmoid neurons. Layer 0 is the perception layer,
 * whose outputs are set by the caller; the last is the output layer. It trains by
 * back-propagation, or by handing its weight vector to Classes.SOMA.
 */
using System;
using System.Collections.Generic;
using Prediktor1;

namespace NeuralNetworkT
{
    public class NeuralNet
    {
        public List<INeuralLayer> m_layers = new List<INeuralLayer>();
        public double LearningRate = 0.5;
        /// <summary>
        /// The block whose network this is.
        /// </summary>
        public neuralNet owner;

        public NeuralNet(neuralNet owner)
        {
            this.owner = owner;
        }

        public INeuralLayer PerceptionLayer
        {
            get { return m_layers[0]; }
        }

        public INeuralLayer OutputLayer
        {
            get { return m_layers[m_layers.Count - 1]; }
        }

        /// <summary>
        /// The neurons of every layer between the perception and the output layer.
        /// </summary>
        public INeuralLayer HiddenLayers
        {
            get
            {
                NeuralLayer hidden = new NeuralLayer();
                for (int i = 1; i < m_layers.Count - 1; i++)
                    hidden.AddRange(m_layers[i]);
                return hidden;
            }
        }

        /// <summary>
        /// Builds the layers with random weights and biases in [-1, 1) drawn from randomSeed, and
        /// returns the number of connections; {2, 3, 1} gives 9.
        /// </summary>
        public int Initialize(int randomSeed, int[] layerSizes)
        {
            Random random = new Random(randomSeed);
            int connections = 0;
            m_layers.Clear();
            for (int i = 0; i < layerSizes.Length; i++)
            {
                NeuralLayer layer = new NeuralLayer();
                for (int j = 0; j < layerSizes[i]; j++)
                {
                    Neuron n = new Neuron(i, j, i == 0 ? 0 : random.NextDouble() * 2 - 1);
                    if (i > 0)
                        foreach (Neuron previous in m_layers[i - 1])
                        {
                            n.Connect(previous, random.NextDouble() * 2 - 1);
                            connections++;
                        }
                    layer.Add(n);
                }
                m_layers.Add(layer);
            }
            return connections;
        }

        /// <summary>
        /// Computes every layer after the perception layer in order.
        /// </summary>
        public void Pulse()
        {
            for (int i = 1; i < m_layers.Count; i++)
                foreach (INeuron n in m_layers[i])
                    n.Pulse();
        }

        /// <summary>
        /// Online back-propagation: every iteration goes once through the samples, moving each
        /// weight by LearningRate times the neuron's error term times the signal on it.
        /// </summary>
        public void Train(double[][] inputs, double[][] expected, TrainingType type, int iterations)
        {
            for (int iteration = 0; iteration < iterations; iteration++)
                for (int q = 0; q < inputs.Length; q++)
                {
                    for (int i = 0; i < inputs[q].Length; i++)
                        PerceptionLayer[i].Output = inputs[q][i];
                    Pulse();
                    for (int i = 0; i < OutputLayer.Count; i++)
                    {
                        Neuron n = (Neuron)OutputLayer[i];
                        n.m_error = (expected[q][i] - n.Output) * n.Output * (1 - n.Output);
                    }
                    for (int l = m_layers.Count - 2; l > 0; l--)
                        foreach (Neuron n in m_layers[l])
                        {
                            double sum = 0;
                            foreach (Neuron next in m_layers[l + 1])
                                sum += next.m_error * next.m_input[n].Weight;
                            n.m_error = sum * n.Output * (1 - n.Output);
                        }
                    for (int l = 1; l < m_layers.Count; l++)
                        foreach (Neuron n in m_layers[l])
                        {
                            foreach (KeyValuePair<INeuronSignal, NeuralFactor> input in n.m_input)
                                input.Value.Weight += LearningRate * n.m_error * input.Key.Output;
                            n.m_bias.Weight += LearningRate * n.m_error;
                        }
                }
        }

        /// <summary>
        /// SOMA over the connection weights, each bounded by lowerBound and upperBound, starting
        /// from start (one weight a connection in layer, neuron and input order). The best weights
        /// found are left in the network.
        /// </summary>
        public void Train(EvolutionSomaBlock block, int lowerBound, int upperBound, int personsNeuralIndex,
                          int migrations, int populationSize, double prt, double step, double pathLength,
                          double[][] inputs, double[][] expected, double[] start)
        {
            int dimension = 0;
            for (int i = 1; i < m_layers.Count; i++)
                foreach (INeuron n in m_layers[i])
                    dimension += n.Input.Count;
            int[] lower = new int[dimension], upper = new int[dimension];
            for (int i = 0; i < dimension; i++)
            {
                lower[i] = lowerBound;
                upper[i] = upperBound;
            }
            Prediktor1.Classes.SOMA soma = new Prediktor1.Classes.SOMA(this);
            soma.neuronCount = personsNeuralIndex;
            soma.All2All_OneAfterAnother(step, pathLength, prt, 0, migrations, populationSize, lower, upper, inputs, expected, start);
        }
    }
}
